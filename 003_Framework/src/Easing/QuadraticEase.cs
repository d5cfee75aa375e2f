/*
 * Squares progress for the ease-in, so halfway gives 0.25 in In mode and 0.75 in Out mode.
 */
namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Follows progress squared.
    /// </summary>
    public class QuadraticEase : EasingFormula
    {
        public QuadraticEase(EaseMode mode = EaseMode.Out)
            : base(mode)
        {
        }

        protected override double EaseIn(double progress)
        {
            return progress * progress;
        }
    }
}
