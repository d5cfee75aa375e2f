/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * Axe; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonAxe : RandomEquipment {
        public RandomCommonAxe() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Axe;
            }
        }
    }
}
