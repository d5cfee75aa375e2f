/*
 * Overrides RandomBoots so rarity is Rare, equipment type is Boots and boots type is Heavy; each
 * getter returns a constant, and the constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareHeavyBoots : RandomBoots {
        public RandomRareHeavyBoots() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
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
