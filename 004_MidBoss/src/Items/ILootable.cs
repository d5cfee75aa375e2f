using System.Collections.Generic;

namespace MidBoss.Items
{
	/// <summary>
	/// Yields many items, unlike ILoot, which creates one per call.
	/// </summary>
	public interface ILootable
	{
		/// <summary>
		/// Generates a enumeration of loot
		/// </summary>
		IEnumerable<IItem> GenerateLoot();
	}
}
