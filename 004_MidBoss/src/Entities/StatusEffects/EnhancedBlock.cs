/*
 * A stacking status effect that adds one EnhancedBlockMod to its target's Evasion for each point
 * of intensity. Its description counts five Evasion per point. ApplyEffects adds the modifiers,
 * RemoveEffects and RemoveStack take them back off, and GetDesc fills BuffDesc with the total.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    /// <summary>
    /// Swordplay with a shield: +5 Evasion for each shield, stacking by intensity like Parry.
    /// </summary>
    public class EnhancedBlock : StatusEffect {
        private const string name = "Enhanced Block";

        public EnhancedBlock() : base(null, name, "status_enhancedblock", StatusStackType.Intensity, default(TimeSpan), true, true) {
        }

        protected override void ApplyEffects() {
            base.ApplyEffects();
            if (Target != null && Target.Evasion != null) {
                // An intensity of 3 adds three modifiers. Nothing is added when the target or its
                // Evasion is missing.
                for (var i = 0; i < Intensity; i++) {
                    Target.Evasion.AddModifier(new EnhancedBlockMod());
                }
            }
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Evasion != null) {
                var mod = Target.Evasion.GetModifier<EnhancedBlockMod>();
                if (mod != null) {
                    Target.Evasion.RemoveModifier(mod);
                }
            }
        }

        /// <summary>
        /// Returns true at once when there is no target. Otherwise it drops one modifier and
        /// returns true when either the base stack removal does or no EnhancedBlockMod is left on
        /// Evasion.
        /// </summary>
        protected override bool RemoveStack() {
            if (Target == null) {
                return true;
            }
            if (Target.Evasion != null) {
                Target.Evasion.RemoveModifier(new EnhancedBlockMod());
            }
            var mod = Target.Evasion.GetModifier<EnhancedBlockMod>();
            return base.RemoveStack() || mod == null;
        }

        protected override string GetDesc() {
            // An intensity of 2 reads as "+10 Evasion."
            return string.Format(BuffDesc, Intensity * 5);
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
}
