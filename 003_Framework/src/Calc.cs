/*
 * Static helpers for int, long, float and double: Math rounding cast to int, clamps, linear
 * interpolation, wrapping into a half-open range, maxima and minima, and a sine wave scaled into
 * 0..1.
 */
using System;
using System.Linq;

namespace Galsavel.Framework
{
    /// <summary>
    /// Number helpers: rounding to int, clamping, interpolating, wrapping into a range and waves.
    /// The one-value helpers can also be called on the number itself.
    /// </summary>
    public static class Calc
    {
        public const float PI = (float)Math.PI;
        public const float TwoPI = (float)(Math.PI * 2);
        /// <summary>
        /// Same value as TwoPI under a second name.
        /// </summary>
        public const float TWOPI = TwoPI;
        public const float HalfPI = (float)(Math.PI / 2);

        /// <summary>
        /// Math.Round rounds halves to the even integer: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int Round(this double value)
        {
            return (int)Math.Round(value);
        }

        public static int Round(this float value)
        {
            return (int)Math.Round(value);
        }

        public static double RoundF(this double value, int decimals = 0)
        {
            return Math.Round(value, decimals);
        }

        public static float RoundF(this float value, int decimals = 0)
        {
            return (float)Math.Round(value, decimals);
        }

        /// <summary>
        /// Floor differs from a cast for negatives: -1.5 floors to -2, while (int)-1.5 is -1.
        /// </summary>
        public static int Floor(this double value)
        {
            return (int)Math.Floor(value);
        }

        public static int Floor(this float value)
        {
            return (int)Math.Floor(value);
        }

        public static int Ceiling(this double value)
        {
            return (int)Math.Ceiling(value);
        }

        public static int Ceiling(this float value)
        {
            return (int)Math.Ceiling(value);
        }

        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(this float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static double Clamp(this double value, double min, double max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>
        /// Clamps a value into [0, 1].
        /// </summary>
        public static double Clamp(this double value)
        {
            return Clamp(value, 0.0, 1.0);
        }

        /// <summary>
        /// amount is not clamped, so it can go past the ends: Lerp(0, 10, 1.5) is 15.
        /// </summary>
        public static float Lerp(this float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }

        public static double Lerp(this double from, double to, double amount)
        {
            return from + (to - from) * amount;
        }

        /// <summary>
        /// Wraps a value into [0, max).
        /// </summary>
        public static int Wrap(this int value, int max)
        {
            // C# % keeps the dividend's sign, so -1 % 6 is -1 and adding max gives 5; a max of 0
            // throws DivideByZeroException.
            int wrapped = value % max;
            return wrapped < 0 ? wrapped + max : wrapped;
        }

        /// <summary>
        /// Wraps a value into [min, max).
        /// </summary>
        public static int Wrap(this int value, int min, int max)
        {
            // Shifts the range to start at 0: Wrap(12, 3, 10) is 3 + Wrap(9, 7) = 5.
            return min + Wrap(value - min, max - min);
        }

        public static float Wrap(this float value, float max)
        {
            return Wrap(value, 0f, max);
        }

        public static double Wrap(this double value, double max)
        {
            return Wrap(value, 0.0, max);
        }

        public static long Wrap(this long value, long max)
        {
            long wrapped = value % max;
            return wrapped < 0 ? wrapped + max : wrapped;
        }

        public static double Wrap(this double value, double min, double max)
        {
            double range = max - min;
            // Subtracts whole ranges: Wrap(7.5, 0, 5) is 7.5 - 5 * 1 = 2.5, and Wrap(-1, 0, 5) is
            // -1 - 5 * -1 = 4.
            return value - range * Math.Floor((value - min) / range);
        }

        public static float Wrap(this float value, float min, float max)
        {
            // Computed in double, then cast back to float.
            return (float)Wrap((double)value, min, max);
        }

        public static int Max(this int value, params int[] values)
        {
            // With no extra values it compares value with itself, since Max on an empty sequence
            // throws.
            return Math.Max(value, values.Length == 0 ? value : values.Max());
        }

        public static float Max(this float value, params float[] values)
        {
            return Math.Max(value, values.Length == 0 ? value : values.Max());
        }

        public static double Max(this double value, params double[] values)
        {
            return Math.Max(value, values.Length == 0 ? value : values.Max());
        }

        /// <summary>
        /// These array overloads have no seed value, so an empty array throws
        /// InvalidOperationException.
        /// </summary>
        public static int Max(int[] values)
        {
            return values.Max();
        }

        public static double Max(double[] values)
        {
            return values.Max();
        }

        public static int Min(int[] values)
        {
            return values.Min();
        }

        public static int Min(this int value, params int[] values)
        {
            return Math.Min(value, values.Length == 0 ? value : values.Min());
        }

        public static float Pow(float value, float power)
        {
            return (float)Math.Pow(value, power);
        }

        /// <summary>
        /// A sine wave moved into 0..1: 0.5 at 0, 1 at pi/2.
        /// </summary>
        public static double Wave(double radians)
        {
            // Repeats every 2 pi and reaches 0 at 3 pi / 2.
            return (Math.Sin(radians) + 1.0) * 0.5;
        }

        /// <summary>
        /// The wave at a time, turning at the given speed in radians per second.
        /// </summary>
        public static double Wave(TimeSpan time, double speed)
        {
            // A speed of TwoPI gives one cycle per second: at 0.25 s the value is 1.
            return Wave(time.TotalSeconds * speed);
        }

        public static float WaveF(TimeSpan time, float speed)
        {
            return (float)Wave(time, speed);
        }
    }
}
