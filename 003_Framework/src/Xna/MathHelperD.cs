namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// I don't know why this class isn't in the framework, but here it is:
    /// </summary>
    public static class MathHelperD
    {
        /// <summary>
        /// Interpolates between two values using a cubic equation.
        /// </summary>
        /// <param name="value1">Source value.</param>
        /// <param name="tangent1">Source tangent.</param>
        /// <param name="value2">Source value.</param>
        /// <param name="tangent2">Source tangent.</param>
        /// <param name="amount">Weighting value.</param>
        /// <returns>Interpolated value.</returns>
        public static double Hermite(double value1, double tangent1, double value2, double tangent2, double amount)
        {
            double v1 = value1;
            double v2 = value2;
            double t1 = tangent1;
            double t2 = tangent2;
            double s = amount;
            double result;
            var sCubed = s * s * s;
            var sSquared = s * s;

            // The endpoints are returned as given, so amount 0 or 1 yields value1 or value2
            // exactly rather than through rounded polynomial terms.
            if (amount == 0d)
            {
                result = value1;
            }
            else if (amount == 1d)
            {
                result = value2;
            }
            else
            {
                // Expanded cubic Hermite basis. For example v1=0, v2=1, t1=t2=0, s=0.5 gives
                // -2*0.125 + 3*0.25 = 0.5. Amounts outside 0..1 are not clamped here and
                // extrapolate.
                result = (2d * v1 - 2d * v2 + t2 + t1) * sCubed +
                    (3d * v2 - 3d * v1 - 2d * t1 - t2) * (sSquared) +
                    (t1 * s) +
                    v1;
            }
            return result;
        }

        /// <summary>
        /// Performs smooth (cubic Hermite) interpolation between 0 and 1.
        /// </summary>
        /// <param name="value1">Source position.</param>
        /// <param name="value2">Source position.</param>
        /// <param name="amount">Weighting value.</param>
        /// <returns>Interpolated value.</returns>
        public static double SmoothStep(double value1, double value2, double amount)
        {
            // It is expected that 0 < amount < 1
            // If amount < 0, return value1
            // If amount > 1, return value2
            var result = Calc.Clamp(amount, 0d, 1d);
            // With zero tangents this is 3s² - 2s³ scaled between the values. For example amount
            // 0.25 gives 0.15625 of the way from value1 to value2. The clamp above makes
            // out-of-range amounts return an endpoint.
            result = Hermite(value1, 0d, value2, 0d, result);

            return result;
        }

        /// <summary>
        /// Returns a coordinate given by barycentric weights relative to three values.
        /// </summary>
        /// <param name="value1">The first value of the triangle.</param>
        /// <param name="value2">The second value of the triangle.</param>
        /// <param name="value3">The third value of the triangle.</param>
        /// <param name="amount1">Weight of <paramref name="value2"/>.</param>
        /// <param name="amount2">Weight of <paramref name="value3"/>.</param>
        /// <returns>The resulting coordinate.</returns>
        /// <remarks>This method uses the following formula.
        /// <code>value1 + (value2 - value1) * amount1 + (value3 - value1) * amount2</code>
        /// </remarks>
        public static double Barycentric(double value1, double value2, double value3, double amount1, double amount2)
        {
            // The weights are not checked. Both zero gives value1, amount1=1 gives value2, and
            // weights summing past 1 extrapolate.
            return value1 + (value2 - value1) * amount1 + (value3 - value1) * amount2;
        }

        /// <summary>
        /// Returns a Catmull-Rom interpolation using the specified positions.
        /// </summary>
        /// <param name="value1">The first position in the interpolation.</param>
        /// <param name="value2">The second position in the interpolation.</param>
        /// <param name="value3">The third position in the interpolation.</param>
        /// <param name="value4">The fourth position in the interpolation.</param>
        /// <param name="amount">Weighting factor.</param>
        /// <returns>A position that is the result of the Catmull-Rom interpolation.</returns>
        public static double CatmullRom(double value1, double value2, double value3, double value4, double amount)
        {
            var num = amount * amount;
            var num2 = amount * num;
            // The curve passes through value2 at amount 0 and value3 at amount 1. Value1 and
            // value4 only shape the tangents. Amount is not clamped.
            return (0.5 * (((((2.0 * value2) + ((value3 - value1) * amount)) + (((((2.0 * value1) - (5.0 * value2)) + (4.0 * value3)) - value4) * num)) + (((((3.0 * value2) - value1) - (3.0 * value3)) + value4) * num2))));
        }
    }
}
