using System;

namespace MidBoss.Items
{
	/// <summary>
	/// The types of knowns categories of potions (besides Custom)
	/// </summary>
	[Flags]
	public enum PotionType
	{
		// POSITIVE
		// Healing
		Health = 1,

		// Recovery
		Stamina = 2,
		Mana = 4,
		Cure = 8,

		// Advancing
		Stealth = 16,
		Critical = 32,
		Accurate = 64,
		Speed = 128,
		Custom = 1073741824,

		// NEGATIVE
		// Damage
		Harm = -2147483648,
		/// <summary>
		/// Each negative value is Harm's sign bit plus its positive counterpart's bit, so Damage
		/// equals Harm | Health and flag tests match both.
		/// </summary>
		Damage = -2147483647,
		Fatigue = -2147483646,
		Draining = -2147483644,

		// Debuff
		Poison = -2147483640,
		Marking = -2147483632,
		Clumsy = -2147483616,
		Blinding = -2147483584,
		Slow = -2147483520
	}
}
