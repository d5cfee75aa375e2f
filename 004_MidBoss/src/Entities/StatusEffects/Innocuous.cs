/*
 * Gives the target a 0.2 base-type Stealth modifier with no duration and no stacking, adding it
 * when effects apply and removing it when they are removed.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    public class Innocuous : StatusEffect {
        private const string name = "Innocuous";
        private const StatusStackType stacking = StatusStackType.None;

        public Innocuous() : base(null, "Innocuous", "status_innocuous", StatusStackType.None, default(TimeSpan), true, true) {
        }

        protected override void ApplyEffects() {
            base.ApplyEffects();
            // Target and Stealth must be non-null here; only removal checks them.
            Target.Stealth.AddModifier(new InnocuousMod());
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Stealth != null) {
                // Removal passes a new InnocuousMod rather than the one added, so finding the
                // match is left to the attribute's RemoveModifier.
                Target.Stealth.RemoveModifier(new InnocuousMod());
            }
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "Stealth increased by 20%.";
            }
        }
    }

    public class InnocuousMod : AttributeMod {
        public InnocuousMod() : base(ModifierType.Base, Innocuous.BuffName, 0.2, false) {
        }
    }
}
