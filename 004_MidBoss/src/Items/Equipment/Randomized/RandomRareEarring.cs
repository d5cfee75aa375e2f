/*
 * Overrides RandomAccessory so rarity is Rare, equipment type is Accessory and accessory type is
 * Earring; each getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareEarring : RandomAccessory {
        public RandomRareEarring() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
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
