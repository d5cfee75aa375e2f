/*
 * Gives the ease-in curve 1 - sqrt(1 - p²), a quarter of the unit circle.
 */
using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows a quarter circle.
    /// </summary>
    public class CircleEase : EasingFormula
    {
        public CircleEase(EaseMode mode = EaseMode.Out)
            : base(mode)
        {
        }

        protected override double EaseIn(double progress)
        {
            // Clamping keeps the square root off negative numbers.
            progress = Math.Max(0.0, Math.Min(1.0, progress));
            return 1.0 - Math.Sqrt(1.0 - progress * progress);
        }
    }
}
