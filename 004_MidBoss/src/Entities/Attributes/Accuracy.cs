/*
 * Accuracy with a flat 100 added to the inherited value, whose base-modified part comes only from
 * visible base modifiers and is scaled logarithmically.
 */
using Galsavel.Framework;

namespace MidBoss.Entities.Attributes
{
    public class Accuracy : ModifiableAttribute
    {
        private const string name = "Accuracy";
        private const string desc = "Chance to strike an opponent with 0% evasion.";

        /// <summary>
        /// Only the parameterless constructor clears MinimumValue; Accuracy(int) leaves the base
        /// constructor's setting.
        /// </summary>
        public Accuracy()
            : this(100)
        {
            MinimumValue = null;
        }

        public Accuracy(int value)
            : base(name, value, 1, desc)
        {

        }
        public override int CalculateValue(bool obfuscated)
        {
            return base.CalculateValue(obfuscated) + 100;
        }

        public override int CalculateBaseModifiedValue(bool obfuscated)
        {
            // Starts at 0 rather than BaseValue, so only modifiers count: visible mods of +5 and
            // +3, with BaseMultiplier 1 and mod multipliers of 0, pass 8 to ScaleLogarithmic.
            int baseValue = 0;
            double multiplier = BaseMultiplier;

            foreach (var mod in BaseModifiers)
            {
                if (!obfuscated || !mod.Hidden)
                {
                    baseValue += mod.Value;
                    multiplier += mod.Multiplier;
                }
            }

            int rounded = (baseValue * multiplier).Round();
            return BaseAttribute.ScaleLogarithmic(rounded);
        }

        /// <summary>
        /// Returns BaseValue as is, without the 100 offset or the scaling.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            return BaseValue;
        }
    }
}
