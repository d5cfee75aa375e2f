/*
 * A passive status effect that halves incoming poison damage and leaves every other damage type
 * untouched.
 */
using System;
using MidBoss.Combat;

namespace MidBoss.Entities.StatusEffects {
    public class Rot : StatusEffect {
        private const string name = "Rot";
        private const StatusStackType stacking = StatusStackType.None;

        public Rot() : base(null, "Rot", "status_rot", StatusStackType.None, default(TimeSpan), true, true) {
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        /// <summary>
        /// Returns 0.5 for poison, matching the 50% reduction stated in BuffDesc, and 0 for every
        /// other damage type, which means no reduction.
        /// </summary>
        public override double GetDamageReduction(IMobile attacker, DamageType damageType, bool critical, bool isProc) {
            if (damageType == DamageType.Poison) {
                return 0.5d;
            }
            return 0;
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "Poison damage reduced by 50%.";
            }
        }
    }
}
