/*
 * Overrides RandomArmor so rarity is Rare, equipment type is Armor and armor type is Leather; each
 * getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareLeatherArmor : RandomArmor {
        public RandomRareLeatherArmor() {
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

        public override ArmorType ArmorType {
            get {
                return MidBoss.Items.Equipment.ArmorType.Leather;
            }
        }
    }
}
