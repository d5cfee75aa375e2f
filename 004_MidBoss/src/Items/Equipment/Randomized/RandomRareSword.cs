/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * Sword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareSword : RandomEquipment {
        public RandomRareSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Sword;
            }
        }
    }
}
