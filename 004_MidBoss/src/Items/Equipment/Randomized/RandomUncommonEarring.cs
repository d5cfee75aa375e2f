/*
 * Overrides RandomAccessory so rarity is Uncommon, equipment type is Accessory and accessory type
 * is Earring; each getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonEarring : RandomAccessory {
        public RandomUncommonEarring() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Accessory;
            }
        }

        public override AccessoryType AccessoryType {
            get {
                return MidBoss.Items.Equipment.AccessoryType.Earring;
            }
        }
    }
}
