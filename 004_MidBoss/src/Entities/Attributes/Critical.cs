/*
 * Critical-hit chance derived from a single Focus source at half its value, with the base part
 * scaled logarithmically and final modifiers applied on top. CalculateValue refreshes BaseValue
 * from the source before each computation.
 */
using System.Linq;
using Galsavel.Framework;

namespace MidBoss.Entities.Attributes
{
    public class Critical : DerivedAttribute
    {
        private const string name = "Critical";
        private const string desc = "Chance to score critical hits.";

        /// <summary>
        /// Null when no source was kept or the first one is not a Focus.
        /// </summary>
        public Focus Source
        {
            get
            {
                if (sources == null)
                    return null;

                return sources.Values.FirstOrDefault() as Focus;
            }
        }

        public Critical(Focus focus)
            : base(name, desc, focus)
        {
            BaseMultiplier = 1;

            CalculateDerivedValue();
        }

        protected override void CalculateDerivedValue()
        {
            // Integer division: a Focus value of 7 gives a BaseValue of 3.
            if (Source != null)
                BaseValue = Source.Value / 2;
        }

        public override int CalculateValue(bool obfuscated)
        {
            CalculateDerivedValue();
            double finalVal = CalculateBaseModifiedValue(obfuscated);
            double multiplier = 1;

            foreach (var mod in FinalModifiers)
            {
                bool applyMod = !obfuscated || !mod.Hidden;

                if (applyMod)
                {
                    finalVal += mod.Value;
                    multiplier += mod.Multiplier;
                }
            }

            return (finalVal * multiplier).Ceiling();
        }

        public override int CalculateBaseModifiedValue(bool obfuscated)
        {
            int baseValue = base.CalculateBaseModifiedValue(obfuscated);
            return BaseAttribute.ScaleLogarithmic(baseValue);
        }

        public override int CalculateUnmodifiedValue()
        {
            int baseValue = base.CalculateUnmodifiedValue();
            return BaseAttribute.ScaleLogarithmic(baseValue);
        }
    }
}
