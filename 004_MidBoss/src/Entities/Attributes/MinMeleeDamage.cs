/*
 * Minimum melee damage as a fraction of MaxMeleeDamage that grows with Precision. It is floored at
 * 1 and capped at the maximum both before and after modifiers, and it carries a size modifier.
 */
using System;
using Galsavel.Framework;

namespace MidBoss.Entities.Attributes
{
    public class MinMeleeDamage : DerivedAttribute
    {
        private const string name = "MinMeleeDamage";
        private const string desc = "Minimum melee damage.";

        private Focus foc;
        private MaxMeleeDamage maxDmg;

        public MinMeleeDamage(Focus foc, MaxMeleeDamage maxDmg, DamageModifierSize sizeMod)
            : base(name, desc, foc, maxDmg)
        {
            MinimumValue = 1;
            this.foc = foc;
            this.maxDmg = maxDmg;

            AddModifier(sizeMod);
        }

        public override int CalculateValue(bool obfuscated)
        {
            return Math.Min(maxDmg, base.CalculateValue(obfuscated));
        }

        protected override void CalculateDerivedValue()
        {
            if (foc != null && maxDmg != null)
            {
                // Unlike the magic version, the fraction starts at 0 and approaches 1: Precision
                // 20 gives 1 - e^-0.6 ≈ 0.451, so a maximum of 14 yields 6.3, stored as 6.
                var result = 1 - Math.Pow(Math.E, -0.03 * foc);
                var val = result * maxDmg;
                BaseValue = Math.Max(val.Round(), 1);
            }
            else
                BaseValue = 1;

            BaseValue = Math.Min(maxDmg, BaseValue);
        }

        /// <summary>
        /// Uses the sources' current values rather than their unmodified ones, overwrites
        /// BaseValue, and caps the multiplied result at the maximum.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (foc != null && maxDmg != null)
            {
                var result = 1 - Math.Pow(Math.E, -0.03 * foc);
                var val = result * maxDmg;
                BaseValue = Math.Max(val.Round(), 1);
            }
            else
                BaseValue = 1;

            return Math.Min(maxDmg, (BaseValue * BaseMultiplier).Ceiling());
        }
    }
}
