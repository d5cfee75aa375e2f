/*
 * Randomized boots fixed to the Rare rarity category; here they declare only that rarity and the
 * Boots equipment type.
 */
namespace MidBoss.Items.Equipment.Randomized {
    public class RandomRareBoots : RandomBoots {
        public RandomRareBoots() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Boots;
            }
        }
    }
}
