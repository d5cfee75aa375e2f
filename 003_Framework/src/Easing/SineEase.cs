/*
 * Ease-in as one minus a sine over a quarter period: progress 0 gives 1 - sin(π/2) = 0, progress 1
 * gives 1.
 */
using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows a quarter sine wave.
    /// </summary>
    public class SineEase : EasingFormula
    {
        public SineEase(EaseMode mode = EaseMode.Out)
            : base(mode)
        {
        }

        protected override double EaseIn(double progress)
        {
            return 1.0 - Math.Sin(Math.PI * 0.5 * (1.0 - progress));
        }
    }
}
