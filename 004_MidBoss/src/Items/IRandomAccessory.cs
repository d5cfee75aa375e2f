using MidBoss.Entities.Masteries;
using MidBoss.Items.Equipment;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that can be rolled into a random accessory
	/// </summary>
	public interface IRandomAccessory : IRandomEquipment
	{
		/// <summary>
		/// Narrows the random equipment to one kind of accessory.
		/// </summary>
		AccessoryType AccessoryType { get; }
	}
}
