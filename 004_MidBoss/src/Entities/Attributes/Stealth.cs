/*
 * Stealth score as a plain modifiable attribute that starts at 0.
 */
namespace MidBoss.Entities.Attributes
{
    public class Stealth : ModifiableAttribute
    {
        private const string name = "Stealth";
        private const string desc = "Chance to avoid detection by hostile enemies at the start of their turn by subtracting your score from their detection rate. If this is negative, you are easier to spot.";

        /// <summary>
        /// Only the parameterless constructor clears MinimumValue; Stealth(int) leaves the base
        /// constructor's setting.
        /// </summary>
        public Stealth()
            : this(0)
        {
            MinimumValue = null;
        }

        public Stealth(int value)
            : base(name, value, 1, desc)
        {
        }
    }
}
