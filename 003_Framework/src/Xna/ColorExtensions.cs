using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// Provides helper methods for manipulating colors and other color related things.
    /// </summary>
    public static class ColorExtensions {

        /// <summary>
        /// Mixes two colors together.
        /// </summary>
        /// <param name="baseColor">The main color used in the mixing.</param>
        /// <param name="color">The color being mixed with baseColor.</param>
        /// <param name="amount">How much of the input color to use, as a value between 0.0f and 1.0f. 0.0f results in only the base color being rendered, while 1.0f results in only the mixed color being rendered.</param>
        /// <returns>A new color containing the mixed colors.</returns>
        public static Color Mix(this Color baseColor, Color color, float amount = 0.5f) {
            // SmoothStep eases rather than interpolating linearly, and clamps amount to 0..1.
            // Example: R from 0 to 200 at amount 0.25 moves 0.15625 of the way, 31.25 before
            // rounding.
            return new Color(
                    Calc.Round(MathHelper.SmoothStep(baseColor.R, color.R, amount)),
                    Calc.Round(MathHelper.SmoothStep(baseColor.G, color.G, amount)),
                    Calc.Round(MathHelper.SmoothStep(baseColor.B, color.B, amount)),
                    Calc.Round(MathHelper.SmoothStep(baseColor.A, color.A, amount))
                   );
        }

    }
}
