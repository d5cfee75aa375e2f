/*
 * Formats a float or double fraction as an invariant-culture percentage. The value is scaled by
 * 100 and rounded with Calc.RoundF, then a '+' is optionally added for non-negative input.
 */
using System.Globalization;
using Galsavel.Framework;

namespace MidBoss
{
    public static class FloatExtensions
    {
        public static string ToPercentage(this float number, int decimals = 0, bool includePositiveSign = false)
        {
            double val = Calc.RoundF((double) (number * 100f), decimals);
            string converted;
            // The escaped percent sign is printed literally instead of scaling by 100 again. The
            // '#' digits drop trailing zeros, so 0.5 with two decimals gives "50%", not "50.00%".
            if (decimals == 0) converted = val.ToString("0\\%", CultureInfo.InvariantCulture);
            else converted = val.ToString($"0.{new string('#', decimals)}\\%", CultureInfo.InvariantCulture);
            // The sign test uses the unrounded input, so zero becomes "+0%", while negative values
            // already carry their minus sign.
            if (includePositiveSign && number >= 0) return $"+{converted}";
            return converted;
        }

        public static string ToPercentage(this double number, int decimals = 0, bool includePositiveSign = false)
        {
            double val = Calc.RoundF((double) (number * 100), decimals);
            string converted;
            if (decimals == 0) converted = val.ToString("0\\%", CultureInfo.InvariantCulture);
            else converted = val.ToString($"0.{new string('#', decimals)}\\%", CultureInfo.InvariantCulture);
            if (includePositiveSign && number >= 0d) return $"+{converted}";
            return converted;
        }
    }
}
