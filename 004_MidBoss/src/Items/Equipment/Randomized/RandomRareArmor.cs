/*
 * Overrides RandomArmor with Rare rarity and Armor equipment type; ArmorType is not overridden
 * here, so its value comes from RandomArmor.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareArmor : RandomArmor {
        public RandomRareArmor() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Armor;
            }
        }
    }
}
