/*
 * Overrides RandomBoots with Uncommon rarity and Boots equipment type; BootsType is not overridden
 * here, so its value comes from RandomBoots.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonBoots : RandomBoots {
        public RandomUncommonBoots() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Boots;
            }
        }
    }
}
