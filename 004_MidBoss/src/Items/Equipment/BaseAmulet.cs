/*
 * Amulet accessory that weighs ExtremelyLight and reports AccessoryType.Amulet, which makes
 * BaseAccessory pick the amulet map and inventory graphics.
 */
namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseAmulet", DisplayName="Amulet")]
    [GenericName]
	public class BaseAmulet : BaseAccessory
	{
		public override string StatsCategory
		{
			get { return "Amulet"; }
		}

		public override ItemWeight Weight
		{
			get
			{
				return ItemWeight.ExtremelyLight;
			}
		}

		public override AccessoryType AccessoryType
		{
			get { return AccessoryType.Amulet; }
		}

		public BaseAmulet(long? id = null)
			: base(id)
		{
		}
	}
}
