/*
 * Raises the target's Force with a 0.05 base-type modifier for as long as the effect stays. Its
 * presence in a mobile's buffs is also what makes Fear.CalculatePenalty multiply that mobile's
 * penalty by 1.25.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    public class NightmareFuel : StatusEffect {
        private const string name = "Nightmare Fuel";
        private const StatusStackType stacking = StatusStackType.None;

        public NightmareFuel() : base(null, "Nightmare Fuel", "status_nightmarefuel", StatusStackType.None, default(TimeSpan), true, true) {
        }



        protected override void ApplyEffects() {
            base.ApplyEffects();
            // No null check: Target and Force must exist when effects apply, whereas removal
            // checks both.
            Target.Force.AddModifier(new NightmareFuelMod());
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Force != null) {
                Target.Force.RemoveModifier(new NightmareFuelMod());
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
                return "Fear strength +25%, Affliction increased by 5%.";
            }
        }
    }

    public class NightmareFuelMod : AttributeMod {
        public NightmareFuelMod() : base(ModifierType.Base, NightmareFuel.BuffName, 0.05, false) {
        }
    }
}
