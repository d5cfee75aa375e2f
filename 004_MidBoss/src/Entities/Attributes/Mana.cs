/*
 * Mana as a resource whose maximum derives from character level plus twice Spirit. Its Current
 * setter toggles the low-mana tutorial reminder for the player's own mana.
 */
using System;
using Galsavel.Framework;
using MidBoss.Graphics;

namespace MidBoss.Entities.Attributes
{
    public class Mana : ResourceAttribute
    {
        public const string name = "Mana";
        public const string desc = "Used for magical abilities.";
        public const string tooltipHelp = "Does not regenerate while active; pass turns or rest to regain mana.";

        private CharacterLevel level;
        private Spirit spirit;

        public Mana(CharacterLevel level, Spirit spirit)
            : base(name, desc, level, spirit)
        {
            this.level = level;
            this.spirit = spirit;

            minimum = 5;
        }

        protected override void CalculateDerivedValue()
        {
            // Level 4 and Spirit 6 give 4 + 12 = 16; a missing source drops its term, and with
            // neither source the base is 0.
            if (level != null && spirit != null)
                BaseValue = level + spirit * 2;
            else if (level != null)
                BaseValue = level;
            else if (spirit != null)
                BaseValue = spirit * 2;
            else
                BaseValue = 0;
        }

        /// <summary>
        /// Same formula on the sources' unmodified values; it overwrites BaseValue, then applies
        /// BaseMultiplier with ceiling.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (level != null && spirit != null)
                BaseValue = level.UnmodifiedValue + spirit.UnmodifiedValue * 2;
            else if (level != null)
                BaseValue = level.UnmodifiedValue;
            else if (spirit != null)
                BaseValue = spirit.UnmodifiedValue * 2;
            else
                BaseValue = 0;

            return (BaseValue * BaseMultiplier).Ceiling();
        }

        public override float Current
        {
            get
            {
                return base.Current;
            }
            set
            {
                var old = base.Current;
                base.Current = value;

                // Only the player's own mana affects the reminder, and only when the stored value
                // changed.
                if (Engine.Player != null &&
                    Engine.Player.Mobile != null &&
                    this == Engine.Player.Mobile.Mana &&
                    old != base.Current
                    )
                {
                    // The threshold is never below 5: a Max of 30 gives 5 and a Max of 80 gives 8.
                    // Only a drop to or below it turns the reminder on; any other change turns it
                    // off.
                    if (base.Current <= Math.Max(5, Max * 0.1f) && base.Current < old)
                        GUI.Tutorial.GetMessage<GUI.TutorialMessages.LowManaMessage>().SetReminder(true);
                    else
                        GUI.Tutorial.GetMessage<GUI.TutorialMessages.LowManaMessage>().SetReminder(false);
                }
            }
        }
    }
}
