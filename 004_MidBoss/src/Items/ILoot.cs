using System;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that yields loot and drops
	/// </summary>
	public interface ILoot
	{
		/// <summary>
		/// Creates an item instance
		/// </summary>
		/// <param name="random">RNG</param>
		/// <param name="hazard">Factors into how rare/special/powerful the item is</param>
		/// <param name="unidentified">Item masteries will be obfuscated</param>
		/// <param name="cursed">Item will be cursed</param>
		IItem CreateItem(Random random, int hazard, bool unidentified, bool cursed);
	}
}
