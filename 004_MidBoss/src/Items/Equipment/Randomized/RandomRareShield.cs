/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * Shield; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareShield : RandomEquipment {
        public RandomRareShield() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Shield;
            }
        }
    }
}
