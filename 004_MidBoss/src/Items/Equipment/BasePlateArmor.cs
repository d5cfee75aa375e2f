/*
 * Plate armor that weighs Heavy, reports ArmorType.Plate to BaseArmor and files its stats under
 * Heavy armor. Leather files under Medium armor.
 */
namespace MidBoss.Items.Equipment
{
    [Spawnable("BasePlateArmor", DisplayName = "Plate Armor")]
    [GenericName]
	public class BasePlateArmor : BaseArmor
	{
        public override string StatsCategory
        {
            get { return "Heavy armor"; }
        }

        public override ItemWeight Weight
        {
            get { return ItemWeight.Heavy; }
        }

		public override ArmorType ArmorType
		{
			get { return ArmorType.Plate; }
		}

		public BasePlateArmor(long? id = null)
			: base(id)
		{
		}
	}
}
