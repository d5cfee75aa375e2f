/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * TwoHandedSword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonTwoHandedSword : RandomEquipment {
        public RandomCommonTwoHandedSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedSword;
            }
        }
    }
}
