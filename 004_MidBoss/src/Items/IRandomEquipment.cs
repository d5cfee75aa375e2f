using System;

namespace MidBoss.Items
{
	/// <summary>
	/// Inherits CreateItem from ILoot, and also keeps Hazard and Random as settable state on the
	/// item.
	/// </summary>
	public interface IRandomEquipment : ILoot
	{
		/// <summary>
		/// The rarity of the item
		/// </summary>
		ItemRarity RarityCategory { get; }

		EquipmentType Type { get; }

		/// <summary>
		/// The "hazard" of the item, or how rare it is to get a certain set of masteries
		/// </summary>
		int Hazard { get; set; }

		/// <summary>
		/// The RNG represented by the item
		/// </summary>
		Random Random { get; set; }
	}
}
