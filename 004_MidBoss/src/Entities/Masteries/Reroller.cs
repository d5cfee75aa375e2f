/*
 * Value type holding a multiplier and an optional mastery. Roll scales the given mastery's proc
 * chance by the multiplier and records each successful player roll in the player's stats.
 */
using MidBoss.PC;

namespace MidBoss.Entities.Masteries
{
	public struct Reroller
	{
		public readonly ItemMastery Mastery;
		public readonly double Multiplier;

		public Reroller(double multiplier, ItemMastery mastery = null)
		{
			Mastery = mastery;
			Multiplier = multiplier;
		}

		public bool Roll(IMobile source, ItemMastery mastery)
		{
			// The roll uses the mastery passed in as an argument. With a chance of 0.1 and a
			// Multiplier of 2, it succeeds on draws below 0.2.
			var success = (source.Random.NextDouble() < mastery.CalculateProcChance(false) * Multiplier);
			if (success && source.IsPlayer)
			{
				var player = Engine.Player;
				if (player != null && player.Stats != null) player.Stats.IncrementMasteryProcs(1);
			}
			return success;
		}
	}
}
