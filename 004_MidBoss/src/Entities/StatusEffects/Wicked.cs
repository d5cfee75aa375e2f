/*
 * Gives the target +10 Critical through a final-type modifier for as long as the effect stays,
 * with no duration or stacking. ApplyEffects adds the modifier and RemoveEffects removes it.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    public class Wicked : StatusEffect {
        private const string name = "Wicked";
        private const StatusStackType stacking = StatusStackType.None;

        public Wicked() : base(null, "Wicked", "status_wicked", StatusStackType.None, default(TimeSpan), true, true) {
        }



        protected override void ApplyEffects() {
            base.ApplyEffects();
            // Target and Critical must be non-null here; removal checks both before acting.
            Target.Critical.AddModifier(new WickedMod());
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Critical != null) {
                Target.Critical.RemoveModifier(new WickedMod());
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
                return "+10 Critical.";
            }
        }
    }

    public class WickedMod : AttributeMod {
        /// <summary>
        /// Same shape as GravelordMod, with 10 instead of 15 and tagged with this buff's name.
        /// </summary>
        public WickedMod() : base(ModifierType.Final, Wicked.BuffName, 10, false) {
        }
    }
}
