/*
 * Scales and divides TimeSpan values through their tick counts, dropping fractional ticks toward
 * zero.
 */
using System;

namespace Galsavel.Framework
{
	public static class TimeSpanExtensions
	{
		public static TimeSpan Multiply(this TimeSpan time, double scalar)
		{
			return TimeSpan.FromTicks((long)Math.Truncate(time.Ticks * scalar));
		}

		public static double Divide(this TimeSpan time, TimeSpan divTime)
		{
			if (divTime.Ticks == 0)
				throw new DivideByZeroException();

			return (double)time.Ticks / (double)divTime.Ticks;
		}


		public static TimeSpan Divide(this TimeSpan time, double divideBy)
		{
			if (divideBy == 0.0)
				throw new DivideByZeroException();

			// Example: 10 ticks divided by 4 becomes 10 × 0.25 = 2.5, truncated to 2 ticks.
			return time.Multiply(1 / divideBy);
		}
	}
	
}
