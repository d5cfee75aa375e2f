/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * TwoHandedSword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareTwoHandedSword : RandomEquipment {
        public RandomRareTwoHandedSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.TwoHandedSword;
            }
        }
    }
}
