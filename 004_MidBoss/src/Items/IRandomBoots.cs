using MidBoss.Entities.Masteries;
using MidBoss.Items.Equipment;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that can be rolled into a random pair of boots
	/// </summary>
	public interface IRandomBoots : IRandomEquipment
	{
		/// <summary>
		/// Narrows the random equipment to one kind of boots.
		/// </summary>
		BootsType BootsType { get; }
	}
}
