/*
 * Overrides RandomBoots so rarity is Uncommon, equipment type is Boots and boots type is Heavy;
 * each getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonHeavyBoots : RandomBoots {
        public RandomUncommonHeavyBoots() {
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

        public override BootsType BootsType {
            get {
                return MidBoss.Items.Equipment.BootsType.Heavy;
            }
        }
    }
}
