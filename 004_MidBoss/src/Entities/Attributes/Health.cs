/*
 * Hit points as a resource whose maximum derives from character level plus three times
 * Constitution. Its Current setter toggles the low-health tutorial reminder for the player's own
 * health.
 */
using System;
using Galsavel.Framework;
using MidBoss.Graphics;

namespace MidBoss.Entities.Attributes
{
    public class Health : ResourceAttribute
    {
        public const string name = "Health";
        public const string desc = "Number of hit points.";

        private CharacterLevel level;
        private Constitution con;

        public Health(CharacterLevel level, Constitution con)
            : base(name, desc, level, con)
        {
            this.level = level;
            this.con = con;
        }

        protected override void CalculateDerivedValue()
        {
            // Level 5 and Constitution 10 give 5 + 30 = 35; a missing source drops its term, and
            // with neither source the base is 1.
            if (level != null && con != null)
            {
                BaseValue = level + con * 3;
            }
            else if (level != null)
                BaseValue = level;
            else if (con != null)
                BaseValue = con * 3;
            else
                BaseValue = 1;
        }

        /// <summary>
        /// Same formula on the sources' unmodified values; it overwrites BaseValue, then applies
        /// BaseMultiplier with ceiling.
        /// </summary>
        public override int CalculateUnmodifiedValue()
        {
            if (level != null && con != null)
                BaseValue = level.UnmodifiedValue + con.UnmodifiedValue * 3;
            else if (level != null)
                BaseValue = level.UnmodifiedValue;
            else if (con != null)
                BaseValue = con.UnmodifiedValue * 3;
            else
                BaseValue = 1;

            return (BaseValue * BaseMultiplier).Ceiling();
        }

        /// <summary>
        /// Floors the inherited recalculation at 1, so this never yields less than 1.
        /// </summary>
        protected override float RecalculateCurrent(double percentage, double newMax)
        {
            return Math.Max(1, base.RecalculateCurrent(percentage, newMax));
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

                // Reacts only for the player's mobile, and only when the stored value, read back
                // after assignment, actually changed.
                if (Engine.Player != null && 
                    Engine.Player.Mobile != null && 
                    this == Engine.Player.Mobile.Health && 
                    old != base.Current
                    )
                {
                    // The reminder turns on for a drop that ends at or below 15% of Max (6 for a
                    // Max of 40); any other change, including healing, turns it off.
                    if (base.Current <= Max * 0.15f && base.Current < old)
                        GUI.Tutorial.GetMessage<GUI.TutorialMessages.LowHealthMessage>().SetReminder(true);
                    else
                        GUI.Tutorial.GetMessage<GUI.TutorialMessages.LowHealthMessage>().SetReminder(false);
                }
            }
        }
    }
}
