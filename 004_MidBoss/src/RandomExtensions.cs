/*
 * Random helpers that bias results by keeping the highest or lowest of several draws, shuffle
 * lists in place, and pick a random enum value from an allowed set. Randomized copies the sequence
 * into a new list before shuffling, so the source is not reordered.
 */
using System;
using System.Linq;

namespace MidBoss
{
	public static class RandomExtensions
	{
		public static int Weighted(this Random random, int max, int rollCount, bool high) =>
			Weighted(random, 0, max, rollCount, high);

		public static int Weighted(this Random random, int min, int max, int rollCount, bool high)
		{
			// Starting at the opposite bound lets the first roll always win; with rollCount 0 the
			// result is min when high and max when not. Example: high with rolls 3 and 7 gives 7.
			int result = high ? min : max;

			// Next excludes max, so once a roll is taken the result is below max unless min equals
			// max.
			for(int i = 0; i < rollCount; i++)
				result = high ? Math.Max(random.Next(min, max), result) : Math.Min(random.Next(min, max), result);

			return result;
		}

		public static double Weighted(this Random random, int rollCount, bool high) =>
			Weighted(random, 0.0, 1.0, rollCount, high);

		public static double Weighted(this Random random, double max, int rollCount, bool high) =>
			Weighted(random, 0.0, max, rollCount, high);

		public static double Weighted(this Random random, double min, double max, int rollCount, bool high)
		{
			double range = max - min;
			double result = high ? min : max;

			for(int i = 0; i < rollCount; i++)
				result = high ? Math.Max(random.NextDouble() * range + min, result) : Math.Min(random.NextDouble() * range + min, result);

			return result;
		}

		/// <summary>
		/// Shuffles a list in place (Fisher-Yates) with the given random source.
		/// </summary>
		public static void Shuffle<T>(this System.Collections.Generic.IList<T> list, Random random)
		{
			// Walks from the end, swapping each slot with a random index at or below it; lists of
			// zero or one element are untouched.
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}

		/// <summary>
		/// The elements in a random order (a new Random when none is given).
		/// </summary>
		public static System.Collections.Generic.List<T> Randomized<T>(this System.Collections.Generic.IEnumerable<T> source, Random random)
		{
			var list = source.ToList();
			list.Shuffle(random ?? new Random());
			return list;
		}

		public static T Enum<T>(this Random random, params T[] disallowedValues)
		{
			T[] values = (T[])System.Enum.GetValues(typeof(T));
			// Values matching disallowedValues by equality are dropped; if all are dropped,
			// Next(0) returns 0 and indexing the empty array throws.
			T[] allowedValues = disallowedValues != null && disallowedValues.Length > 0 ? values.Where(v => !disallowedValues.Contains(v)).ToArray() : values;

			return allowedValues[random.Next(allowedValues.Length)];
		}
	}
}
