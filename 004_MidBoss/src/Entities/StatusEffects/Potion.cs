/*
 * Defines a timed status effect that lowers accuracy by 25 for Duration seconds and stacks by
 * extending duration. It uses the blinding potion's colour. Applying it adds an AccuracyPenaltyMod
 * to the target's Accuracy, and removing it asks Accuracy to drop one again.
 */
using System;
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects
{
    public class AccuracyPenalty : StatusEffect
    {
        const string name = "Accuracy Penalty";
        const StatusStackType stacking = StatusStackType.Duration;

        public static string BuffName { get { return name; } }
        public static string BuffDesc { get { return "-25 Accuracy."; } }

        public const int Duration = 12;

        public AccuracyPenalty() : base(null, name, "status_potion", stacking,
            TimeSpan.FromSeconds(Duration), false, true, 0, 0, true, false, null, false, true,
            Potion.GetColor(Items.PotionType.Blinding))
        {
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();

            // Unlike removal, this step has no null check, so the effect must be applied to a
            // target that has an Accuracy attribute.
            Target.Accuracy.AddModifier(new AccuracyPenaltyMod());
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            // Removal may run after the target or its Accuracy is gone, so both are checked before
            // any modifier is touched.
            if (Target != null && Target.Accuracy != null)
            {
                Target.Accuracy.RemoveModifier(new AccuracyPenaltyMod());
            }
        }

        protected override string GetDesc()
        {
            return BuffDesc;
        }
    }

    public class AccuracyPenaltyMod : AttributeMod
    {
        /// <summary>
        /// A Final modifier of -25, named after the buff so that it can be identified on the
        /// attribute.
        /// </summary>
        public AccuracyPenaltyMod() : base(ModifierType.Final, AccuracyPenalty.BuffName, -25)
        {
        }
    }
}
