/*
 * Works out a stamina pool from a character level and an endurance attribute. Whichever of the two
 * is present is summed, and the result is 0 when neither is. CalculateDerivedValue uses the
 * attributes themselves, while CalculateUnmodifiedValue uses their UnmodifiedValue and then scales
 * the sum by BaseMultiplier through Calc.Ceiling.
 */
using Galsavel.Framework;
using MidBoss.GUI;

namespace MidBoss.Entities.Attributes
{
    public class Stamina : ResourceAttribute
    {
        public const string name = "Stamina";
        public const string desc = "Used for physical attacks and skills.";
        public const string tooltipHelp = "Regenerates while active, pass turns or rest to regain faster.";

        /// <summary>
        /// Either of these may be null; both calculations below branch on that, so a stamina with
        /// only one source still gets a value.
        /// </summary>
        CharacterLevel level;
        Endurance end;

        public Stamina(CharacterLevel level, Endurance end) : base(name, desc, level, end)
        {
            this.level = level;
            this.end = end;
        }

        protected override void CalculateDerivedValue()
        {
            if (level != null && end != null)
            {
                BaseValue = level + end;
            }
            else if (level != null)
            {
                BaseValue = level;
            }
            else if( end != null)
            {
                BaseValue = end;
            }
            else
            {
                BaseValue = 0;
            }
        }

        /// <summary>
        /// This writes the raw sum into BaseValue as well as returning the scaled figure, so it
        /// replaces whatever CalculateDerivedValue last stored there.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (level != null && end != null)
            {
                BaseValue = level.UnmodifiedValue + end.UnmodifiedValue;
            }
            else if (level != null)
            {
                BaseValue = level.UnmodifiedValue;
            }
            else if (end != null)
            {
                BaseValue = end.UnmodifiedValue;
            }
            else
            {
                BaseValue = 0;
            }

            return Calc.Ceiling(BaseValue * BaseMultiplier);
        }
    }
}
