/*
 * Evasion chance whose base-modified value is the inherited result passed through logarithmic
 * scaling.
 */
namespace MidBoss.Entities.Attributes
{
    public class Evasion : ModifiableAttribute
    {
        private const string name = "Evasion";
        private const string desc = "Chance to evade an opponent's attacks.";

        /// <summary>
        /// Only the parameterless constructor clears MinimumValue; Evasion(int) leaves the base
        /// constructor's setting.
        /// </summary>
        public Evasion()
            : this(0)
        {
            MinimumValue = null;
        }

        public Evasion(int value)
            : base(name, value, 1, desc)
        {
        }

        public override int CalculateBaseModifiedValue(bool obfuscated)
        {
            int baseValue = base.CalculateBaseModifiedValue(obfuscated);
            return BaseAttribute.ScaleLogarithmic(baseValue);
        }
    }
}
