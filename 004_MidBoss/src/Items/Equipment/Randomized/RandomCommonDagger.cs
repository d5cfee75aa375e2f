/*
 * Overrides RandomEquipment so the rarity category is always Common and the equipment type always
 * Dagger; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomCommonDagger : RandomEquipment {
        public RandomCommonDagger() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Common;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Dagger;
            }
        }
    }
}
