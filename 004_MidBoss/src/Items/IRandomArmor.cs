using MidBoss.Entities.Masteries;
using MidBoss.Items.Equipment;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that can be rolled into a random armor
	/// </summary>
	public interface IRandomArmor : IRandomEquipment
	{
		/// <summary>
		/// Narrows the random equipment to one kind of armor.
		/// </summary>
		ArmorType ArmorType { get; }
	}
}
