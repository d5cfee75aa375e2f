namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows progress to the third power.
    /// </summary>
    public class CubicEase : EasingFormula
    {
        public CubicEase(EaseMode mode = EaseMode.Out)
            : base(mode)
        {
        }

        protected override double EaseIn(double progress)
        {
            return progress * progress * progress;
        }
    }
}
