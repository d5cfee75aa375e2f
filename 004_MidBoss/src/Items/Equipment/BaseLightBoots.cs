/*
 * Light boots that report BootsType.Light to BaseBoots. The item weight is Medium, not Light, so
 * boots type and weight are set independently.
 */
namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseLightBoots", DisplayName="Light Boots")]
    [GenericName]
	public class BaseLightBoots : BaseBoots
	{
		public override string StatsCategory
		{
			get { return "Light boots"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Medium; }
		}

		public override BootsType BootsType
		{
			get
			{
				return BootsType.Light;
			}
		}

		public BaseLightBoots(long? id = null)
			: base(id)
		{
		}
	}
}
