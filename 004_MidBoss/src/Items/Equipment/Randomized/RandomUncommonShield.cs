/*
 * Overrides RandomEquipment so the rarity category is always Uncommon and the equipment type
 * always Shield; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonShield : RandomEquipment {
        public RandomUncommonShield() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Shield;
            }
        }
    }
}
