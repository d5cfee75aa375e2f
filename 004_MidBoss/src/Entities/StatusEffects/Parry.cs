/*
 * Adds +3 final Evasion per stack, tracking stacks through Intensity, and also declares a +5 final
 * modifier tied to EnhancedBlock. ApplyEffects adds one ParryMod per Intensity, and RemoveStack
 * strips one and reports whether the whole effect should go.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    public class Parry : StatusEffect {
        private const string name = "Parry";
        private const StatusStackType stacking = StatusStackType.Intensity;

        public Parry() : base(null, "Parry", "status_parry", StatusStackType.Intensity, default(TimeSpan), true, true) {
        }



        protected override void ApplyEffects() {
            base.ApplyEffects();
            if (Target != null && Target.Evasion != null) {
                // Intensity 3 adds three separate modifiers, for +9 Evasion.
                for (var i = 0; i < Intensity; i++) {
                    Target.Evasion.AddModifier(new ParryMod());
                }
            }
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Evasion != null) {
                var mod = Target.Evasion.GetModifier<ParryMod>();
                if (mod != null) {
                    Target.Evasion.RemoveModifier(mod);
                }
            }
        }

        /// <summary>
        /// Without a target, the effect reports it can be removed at once. Otherwise it reports
        /// removal when the base says so or when no ParryMod is left on Evasion.
        /// </summary>
        protected override bool RemoveStack() {
            if (Target == null) {
                return true;
            }
            if (Target.Evasion != null) {
                Target.Evasion.RemoveModifier(new ParryMod());
            }
            var mod = Target.Evasion.GetModifier<ParryMod>();
            return base.RemoveStack() || mod == null;
        }

        protected override string GetDesc() {
            // Fills the placeholder with the total bonus: Intensity 2 gives "+6 Evasion.".
            return string.Format(BuffDesc, Intensity * 3);
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "+{0} Evasion.";
            }
        }
    }

    public class ParryMod : AttributeMod {
        public ParryMod() : base(ModifierType.Final, Parry.BuffName, 3, true, int.MaxValue) {
        }
    }

    public class EnhancedBlockMod : AttributeMod {
        public EnhancedBlockMod() : base(ModifierType.Final, EnhancedBlock.BuffName, 5, true, int.MaxValue) {
        }
    }
}
