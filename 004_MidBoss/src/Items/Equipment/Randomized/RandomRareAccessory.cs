/*
 * Randomized accessory fixed to the Rare rarity category; here it declares only that rarity and
 * the Accessory equipment type.
 */
namespace MidBoss.Items.Equipment.Randomized {
    public class RandomRareAccessory : RandomAccessory {
        public RandomRareAccessory() {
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
    }
}
