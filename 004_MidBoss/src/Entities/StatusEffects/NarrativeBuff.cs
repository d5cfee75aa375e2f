/*
 * Grants a lasting boost while narrative mode is on: +5 final to each meta attribute and a 0.2
 * final modifier on health, stamina and mana. ApplyEffects and RemoveEffects mirror each other,
 * with the same null checks, and Tick only defers to the base.
 */
using System;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects {
    public class NarrativeBuff : StatusEffect {
        private const string name = "Narrative Mode";
        private const StatusStackType stacking = StatusStackType.Replace;

        public NarrativeBuff() : base(null, "Narrative Mode", "status_narrativemode", StatusStackType.Replace, default(TimeSpan), true, true) {
        }

        public override void Tick() {
            base.Tick();
        }

        protected override void ApplyEffects() {
            base.ApplyEffects();
            // Target must be non-null; each meta attribute gets its own modifier instance.
            foreach (var attr in Target.MetaAttributes) {
                attr.AddModifier(new NarrativeMetaMod());
            }
            // Resource attributes may be null, so each is checked before a modifier is added.
            if (Target.Health != null) {
                Target.Health.AddModifier(new NarrativeResourceMod());
            }
            if (Target.Stamina != null) {
                Target.Stamina.AddModifier(new NarrativeResourceMod());
            }
            if (Target.Mana != null) {
                Target.Mana.AddModifier(new NarrativeResourceMod());
            }
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            // Removes by passing new instances that correspond to those added above; when adding
            // or dropping a resource, keep both methods in step.
            foreach (var attr in Target.MetaAttributes) {
                attr.RemoveModifier(new NarrativeMetaMod());
            }
            if (Target.Health != null) {
                Target.Health.RemoveModifier(new NarrativeResourceMod());
            }
            if (Target.Stamina != null) {
                Target.Stamina.RemoveModifier(new NarrativeResourceMod());
            }
            if (Target.Mana != null) {
                Target.Mana.RemoveModifier(new NarrativeResourceMod());
            }
        }

        protected override string GetDesc() {
            return "In narrative mode your meta attributes, HP, MP, stamina, and damage reduction are permanently boosted.";
        }

        public static string BuffName {
            get {
                return name;
            }
        }
    }

    /// <summary>
    /// Flat +5 final modifier given to every meta attribute.
    /// </summary>
    public class NarrativeMetaMod : AttributeMod {
        public NarrativeMetaMod() : base(ModifierType.Final, NarrativeBuff.BuffName, 5, false) {
        }
    }

    public class NarrativeResourceMod : AttributeMod {
        public NarrativeResourceMod() : base(ModifierType.Final, NarrativeBuff.BuffName, 0.2, false) {
        }
    }
}
