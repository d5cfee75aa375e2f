/*
 * Overrides RandomEquipment so the rarity category is always Legendary and the equipment type
 * always Wand; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomLegendaryWand : RandomEquipment {
        public RandomLegendaryWand() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Legendary;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Wand;
            }
        }
    }
}
