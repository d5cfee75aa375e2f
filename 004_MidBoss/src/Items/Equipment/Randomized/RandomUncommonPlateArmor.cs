/*
 * Overrides RandomArmor so rarity is Uncommon, equipment type is Armor and armor type is Plate;
 * each getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonPlateArmor : RandomArmor {
        public RandomUncommonPlateArmor() {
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

        public override ArmorType ArmorType {
            get {
                return MidBoss.Items.Equipment.ArmorType.Plate;
            }
        }
    }
}
