/*
 * Overrides RandomEquipment so the rarity category is always Uncommon and the equipment type
 * always Axe; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonAxe : RandomEquipment {
        public RandomUncommonAxe() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Axe;
            }
        }
    }
}
