/*
 * Overrides RandomEquipment so the rarity category is always Epic and the equipment type always
 * TwoHandedSword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomEpicTwoHandedSword : RandomEquipment {
        public RandomEpicTwoHandedSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Epic;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedSword;
            }
        }
    }
}
