/*
 * Overrides RandomEquipment so the rarity category is always Legendary and the equipment type
 * always TwoHandedSword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomLegendaryTwoHandedSword : RandomEquipment {
        public RandomLegendaryTwoHandedSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Legendary;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedSword;
            }
        }
    }
}
