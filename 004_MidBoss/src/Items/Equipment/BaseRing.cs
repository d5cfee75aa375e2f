/*
 * Ring accessory weighing ExtremelyLight. Its AccessoryType.Ring gives the same ring graphics that
 * BaseAccessory also uses as its fallback.
 */
namespace MidBoss.Items.Equipment
{
    [GenericName]
    [Spawnable("BaseRing", DisplayName = "Ring")]
	public class BaseRing : BaseAccessory
	{
		public override string StatsCategory
		{
			get { return "Ring"; }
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
			get { return AccessoryType.Ring; }
		}

		public BaseRing(long? id = null)
			: base(id)
		{
		}
	}
}
