/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * TwoHandedAxe; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonTwoHandedAxe : RandomEquipment {
        public RandomCommonTwoHandedAxe() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedAxe;
            }
        }
    }
}
