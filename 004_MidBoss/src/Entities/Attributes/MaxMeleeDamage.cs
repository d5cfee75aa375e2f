/*
 * Maximum melee damage derived from Strength times 1.2, with a size-based modifier attached at
 * construction.
 */
using System;
using Galsavel.Framework;

namespace MidBoss.Entities.Attributes
{
    public class MaxMeleeDamage : DerivedAttribute
    {
        private const string name = "MaxMeleeDamage";
        private const string desc = "Maximum melee damage.";

        private Strength str;

        public MaxMeleeDamage(Strength str, DamageModifierSize sizeMod)
            : base(name, desc, str)
        {
            MinimumValue = 1;
            this.str = str;

            AddModifier(sizeMod);
        }

        protected override void CalculateDerivedValue()
        {
            // Strength 12 gives 14.4, rounded to 14; the result is floored at 1, and with no
            // source it is 1.
            if (str != null)
                BaseValue = Math.Max(1, (str * 1.2).Round());
            else
                BaseValue = 1;
        }

        /// <summary>
        /// Uses Strength's unmodified value and overwrites BaseValue before applying BaseMultiplier
        /// with ceiling.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (str != null)
                BaseValue = Math.Max(1, (str.UnmodifiedValue * 1.2).Round());
            else
                BaseValue = 1;

            return (BaseValue * BaseMultiplier).Ceiling();
        }
    }
}
