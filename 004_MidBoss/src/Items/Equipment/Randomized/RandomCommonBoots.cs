/*
 * Randomized boots fixed to the Common rarity category; here they declare only that rarity and the
 * Boots equipment type.
 */
namespace MidBoss.Items.Equipment.Randomized {
    public class RandomCommonBoots : RandomBoots {
        public RandomCommonBoots() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Boots;
            }
        }
    }
}
