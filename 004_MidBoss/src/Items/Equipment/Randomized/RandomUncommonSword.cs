/*
 * Overrides RandomEquipment so the rarity category is always Uncommon and the equipment type
 * always Sword; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomUncommonSword : RandomEquipment {
        public RandomUncommonSword() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Uncommon;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Sword;
            }
        }
    }
}
