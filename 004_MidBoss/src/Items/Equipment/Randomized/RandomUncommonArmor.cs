/*
 * Overrides RandomArmor with Uncommon rarity and Armor equipment type; ArmorType is not overridden
 * here, so its value comes from RandomArmor.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonArmor : RandomArmor {
        public RandomUncommonArmor() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Armor;
            }
        }
    }
}
