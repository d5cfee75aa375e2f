/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * Staff; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonStaff : RandomEquipment {
        public RandomCommonStaff() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Staff;
            }
        }
    }
}
