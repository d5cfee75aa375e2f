/*
 * Overrides RandomEquipment so the rarity category is always Uncommon and the equipment type
 * always Dagger; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonDagger : RandomEquipment {
        public RandomUncommonDagger() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Dagger;
            }
        }
    }
}
