/*
 * Overrides RandomEquipment so the rarity category is always Rare and the equipment type always
 * Staff; the empty constructor adds no setup.
 */
namespace MidBoss.Items.Equipment.Randomized {

    public class RandomRareStaff : RandomEquipment {
        public RandomRareStaff() {
        }

        public override ItemRarity RarityCategory {
            get {
                return ItemRarity.Rare;
            }
        }

        public override EquipmentType Type {
            get {
                return EquipmentType.Staff;
            }
        }
    }
}
