/*
 * Randomized accessory fixed to the Uncommon rarity category; here it declares only that rarity
 * and the Accessory equipment type.
 */
namespace MidBoss.Items.Equipment.Randomized {
    public class RandomUncommonAccessory : RandomAccessory {
        public RandomUncommonAccessory() {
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
    }
}
