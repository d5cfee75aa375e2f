/*
 * Leather armor that reports ArmorType.Leather to BaseArmor. Its stats category string is Medium
 * armor, while its item weight is Light.
 */
namespace MidBoss.Items.Equipment
{
    [Spawnable("BaseLeatherArmor", DisplayName = "Leather Armor")]
    [GenericName]
	public class BaseLeatherArmor : BaseArmor
	{
        public override string StatsCategory
        {
            get { return "Medium armor"; }
        }

        public override ItemWeight Weight
        {
            get { return ItemWeight.Light; }
        }

		public override ArmorType ArmorType
		{
			get { return ArmorType.Leather; }
		}

		public BaseLeatherArmor(long? id = null)
			: base(id)
		{
		}
	}
}
