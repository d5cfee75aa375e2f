/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * Sword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonSword : RandomEquipment {
        public RandomCommonSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Sword;
            }
        }
    }
}
