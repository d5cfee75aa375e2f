using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows an exponential curve; the larger the exponent, the steeper it gets.
    /// </summary>
    public class ExponentialEase : EasingFormula
    {
        private double exponent;

        public ExponentialEase(double exponent, EaseMode mode = EaseMode.Out)
            : base(mode)
        {
            this.exponent = exponent;
        }

        protected override double EaseIn(double progress)
        {
            if (exponent == 0.0)
            {
                return progress;
            }
            return (Math.Exp(exponent * progress) - 1.0) / (Math.Exp(exponent) - 1.0);
        }
    }
}
