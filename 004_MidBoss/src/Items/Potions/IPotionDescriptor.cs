/*
 * Item descriptor extended with PotionType flags and a potion description.
 */
using MidBoss.Entities;

namespace MidBoss.Items.Potions
{
	public interface IPotionDescriptor : IItemDescriptor
	{
		PotionType PotionType { get; }
		string PotionDesc { get; }
	}
}
