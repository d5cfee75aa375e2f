/*
 * Slows the target by 1 Speed and raises Strength and Constitution with 0.2 base-type modifiers,
 * with no duration or stacking. The speed penalty is skipped when the target is the player and the
 * player has the SkinBoots unique bonus. UpdateSpeedDebuff re-evaluates that choice for the
 * player, and RemoveEffects removes all three modifiers with a null check for each attribute.
 */
using System;
using MidBoss.Entities.Attributes;
using MidBoss.Items;

namespace MidBoss.Entities.StatusEffects {
    public class Shambler : StatusEffect {
        private const string name = "Shambler";
        private const StatusStackType stacking = StatusStackType.None;

        public Shambler() : base(null, "Shambler", "status_shambler", StatusStackType.None, default(TimeSpan), true, true) {
        }



        protected override void ApplyEffects() {
            base.ApplyEffects();
            // Non-player targets always get the speed penalty; the player gets it only without
            // SkinBoots.
            if (!Target.IsPlayer || !Engine.Player.HasUniqueBonus(UniqueBonusType.SkinBoots)) {
                Target.Speed.AddModifier(new ShamblerSpeedMod());
            }
            Target.Strength.AddModifier(new ShamblerStrengthMod());
            Target.Constitution.AddModifier(new ShamblerConstitutionMod());
        }

        protected override void RemoveEffects() {
            base.RemoveEffects();
            if (Target != null && Target.Speed != null) {
                Target.Speed.RemoveModifier(new ShamblerSpeedMod());
            }
            if (Target != null && Target.Strength != null) {
                Target.Strength.RemoveModifier(new ShamblerStrengthMod());
            }
            if (Target != null && Target.Constitution != null) {
                Target.Constitution.RemoveModifier(new ShamblerConstitutionMod());
            }
        }

        /// <summary>
        /// Removes the speed penalty and adds it back only if the player lacks SkinBoots.
        /// Non-player targets are left untouched, and Target must be set.
        /// </summary>
        public void UpdateSpeedDebuff() {
            if (Target.IsPlayer) {
                Target.Speed.RemoveModifier(new ShamblerSpeedMod());
                if (!Engine.Player.HasUniqueBonus(UniqueBonusType.SkinBoots)) {
                    Target.Speed.AddModifier(new ShamblerSpeedMod());
                }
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
                // The placeholders are filled with fixed attribute names.
                return string.Format("-1 Speed, {0} increased 20%, {1} increased 20%.", "Strength", "Constitution");
            }
        }
    }

    public class ShamblerSpeedMod : AttributeMod {
        /// <summary>
        /// Base-type -1 applied to Speed.
        /// </summary>
        public ShamblerSpeedMod() : base(ModifierType.Base, Shambler.BuffName, -1, false) {
        }
    }

    public class ShamblerStrengthMod : AttributeMod {
        public ShamblerStrengthMod() : base(ModifierType.Base, Shambler.BuffName, 0.2, false) {
        }
    }

    public class ShamblerConstitutionMod : AttributeMod {
        public ShamblerConstitutionMod() : base(ModifierType.Base, Shambler.BuffName, 0.2, false) {
        }
    }
}
