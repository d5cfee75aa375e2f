/*
 * A non-attack mastery effect that reports a damage reduction of 1 against physical or magical
 * damage and 0 otherwise.
 */
using MidBoss.Combat;

namespace MidBoss.Entities.Masteries.Effects {
    public class Guard : MasteryEffect {
        public Guard() : base() {
        }

        public override string Name => "Guard";

        public override bool IsAttack => false;

        public override double GetDamageReduction(IMobile source, IMobile attacker, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged) {
            if (damageType == DamageType.Physical || damageType == DamageType.Magical) {
                // Only this branch announces activation, so other damage types stay silent.
                ItemMastery.ShowActivationMessage(source, null, this, isReroll);
                return 1;
            } else {
                return 0;
            }
        }
    }
}
