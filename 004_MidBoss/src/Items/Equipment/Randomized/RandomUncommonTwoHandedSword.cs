/*
 * Overrides RandomEquipment so the rarity category is always Uncommon and the equipment type
 * always TwoHandedSword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonTwoHandedSword : RandomEquipment {
        public RandomUncommonTwoHandedSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedSword;
            }
        }
    }
}
