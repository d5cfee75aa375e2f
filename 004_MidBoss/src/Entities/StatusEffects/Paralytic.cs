/*
 * Lets the bearer's physical hits push back the victim's next turn by a tenth of the victim's turn
 * time; no stat modifiers are involved.
 */
using System;
using MidBoss.Combat;

namespace MidBoss.Entities.StatusEffects {
    public class Paralytic : StatusEffect {
        private const string name = "Paralytic";
        private const StatusStackType stacking = StatusStackType.None;

        public Paralytic() : base(null, "Paralytic", "status_paralytic", StatusStackType.None, default(TimeSpan), true, true) {
        }

        protected override string GetDesc() {
            return BuffDesc;
        }

        /// <summary>
        /// Handles inflicting the effects on the victim when a hit lands.
        /// </summary>
        public override void OnHitEffects(IAttackable victim, DamageType damageType, bool critical, bool isProc) {
            var imVictim = victim as IMobile;
            if (damageType == DamageType.Physical && imVictim != null) {
                // Only mobile victims hit physically are delayed; with TurnTime 100, NextTurn
                // rises by 10. Magical hits and non-mobile victims leave it unchanged.
                imVictim.NextTurn += imVictim.TurnTime * 0.1f;
            }
        }

        public static string BuffName {
            get {
                return name;
            }
        }
        public static string BuffDesc {
            get {
                return "Your physical attacks delay your opponent's next turn by 10%.";
            }
        }
    }
}
