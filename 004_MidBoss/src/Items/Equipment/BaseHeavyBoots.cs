/*
 * Heavy boots that weigh Heavy and report BootsType.Heavy to BaseBoots. The light boots differ
 * only in these two values and in the stats category.
 */
namespace MidBoss.Items.Equipment
{
	[Spawnable("BaseHeavyBoots", DisplayName="Heavy Boots")]
    [GenericName]
	public class BaseHeavyBoots : BaseBoots
	{
		public override string StatsCategory
		{
			get { return "Heavy boots"; }
		}

		public override ItemWeight Weight
		{
			get { return ItemWeight.Heavy; }
		}

		public override BootsType BootsType
		{
			get
			{
				return BootsType.Heavy;
			}
		}

		public BaseHeavyBoots(long? id = null)
			: base(id)
		{
		}
	}
}
