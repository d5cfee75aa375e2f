using System;
using Galsavel.Framework.Time;

namespace Galsavel.Framework.Xna
{
	/// <summary>
    /// Provides access to time values and durations.
    /// </summary>
    public static class Timing
	{
		private static TimeSpan gameTime, realTime;

		private static DurationPool gameTimeDurations;
		private static DurationPool realTimeDurations;
		
		static Timing()
		{
			gameTimeDurations = new DurationPool();
			realTimeDurations = new DurationPool();
		}

		/// <summary>
		/// Sets the game time variable.
		/// </summary>
		public static void SetGameTime(TimeSpan time)
		{
			gameTime = time;

			gameTimeDurations.SetTime(time);
		}
		
		/// <summary>
		/// Sets the real time variable.
		/// </summary>
		public static void SetRealTime(TimeSpan time)
		{
			realTime = time;
			
			realTimeDurations.SetTime(time);
		}

		/// <summary>
		/// Adds a duration.
		/// </summary>
		/// <param name="duration">The duration to add.</param>
		/// <param name="timingType">The type of timing the durations should use; game time if left out.</param>
		/// <param name="autoRemove">Whether or not the duration should automatically be removed on ending.</param>
		public static void Add(Duration duration, TimingType timingType = TimingType.Game, bool autoRemove = false)
		{
			if (timingType == TimingType.Game)
				gameTimeDurations.Add(duration, gameTime, autoRemove);
			else
				realTimeDurations.Add(duration, realTime, autoRemove);
		}

		/// <summary>
		/// Removes an existing Duration.
		/// </summary>
		/// <param name="duration">The duration to remove.</param>
		/// <param name="timingType">The type of timing to use; game time if left out.</param>
		/// <returns>Whether or not the duration was removed.</returns>
		public static bool Remove(Duration duration, TimingType timingType = TimingType.Game)
		{
			if (timingType == TimingType.Game)
				return gameTimeDurations.Remove(duration);
			else
				return realTimeDurations.Remove(duration);
		}

		/// <summary>
		/// Forces a clean up of durations.
		/// </summary>
		public static void CleanUp()
		{
			gameTimeDurations.CleanUp();
			realTimeDurations.CleanUp();
		}

		/// <summary>
		/// Clears all durations.
		/// </summary>
		public static void Clear()
		{
			gameTimeDurations.Clear();
			realTimeDurations.Clear();
		}
		
		/// <summary>
		/// Total amount of accumulated gametime
		/// </summary>
		public static TimeSpan GameTime
		{
			get
			{
				return gameTime;
			}
		}
		
		/// <summary>
		/// Real total amount of time
		/// </summary>
		public static TimeSpan RealTime
		{
			get
			{
				return realTime;
			}
		}
		
		/// <summary>
		/// All gametime durations.
		/// </summary>
		public static DurationPool GameTimeDurations
		{
			get
			{
				return gameTimeDurations;
			}
		}
		
		/// <summary>
		/// All realtime durations.
		/// </summary>
		public static DurationPool RealTimeDurations
		{
			get
			{
				return realTimeDurations;
			}
		}
	}
}
