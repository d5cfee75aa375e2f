/*
 * Earring accessory weighing ExtremelyLight, whose AccessoryType.Earring override leads
 * BaseAccessory to return the earring graphics rather than the ring fallback.
 */
namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseEarring", DisplayName="Earring")]
    [GenericName]
	public class BaseEarring : BaseAccessory
	{
		public override string StatsCategory
		{
			get { return "Earring"; }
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
			get { return AccessoryType.Earring; }
		}

		public BaseEarring(long? id = null)
			: base(id)
		{
		}
	}
}
