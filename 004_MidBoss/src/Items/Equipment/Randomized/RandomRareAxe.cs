/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * Axe; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareAxe : RandomEquipment {
        public RandomRareAxe() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Axe;
            }
        }
    }
}
