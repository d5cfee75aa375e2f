/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * Wand; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonWand : RandomEquipment {
        public RandomCommonWand() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Wand;
            }
        }
    }
}
