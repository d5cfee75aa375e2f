/*
 * Raises progress to a power fixed at construction, clamped to zero or more.
 */
using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows progress to the given power.
    /// </summary>
    public class PowerEase : EasingFormula
    {
        private double power;

        public PowerEase(double power, EaseMode mode = EaseMode.Out)
            : base(mode)
        {
            this.power = Math.Max(0.0, power);
        }

        protected override double EaseIn(double progress)
        {
            // A power of 0 gives 1 for every progress, including 0.
            return Math.Pow(progress, power);
        }
    }
}
