/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * Dagger; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareDagger : RandomEquipment {
        public RandomRareDagger() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Dagger;
            }
        }
    }
}
