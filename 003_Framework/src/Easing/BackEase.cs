using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Pulls back a little (by the amplitude) before it moves on.
    /// </summary>
    public class BackEase : EasingFormula
    {
        private double amplitude;

        public BackEase(double overshoot, EaseMode mode = EaseMode.Out)
            : base(mode)
        {
            this.amplitude = Math.Max(0.0, overshoot);
        }

        protected override double EaseIn(double progress)
        {
            return progress * progress * progress - progress * amplitude * Math.Sin(Math.PI * progress);
        }
    }
}
