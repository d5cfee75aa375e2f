/*
 * Envenom makes a weak physical hit and, if it does damage, poisons the target. Poison strength is
 * the player's level when an imp casts it, or otherwise the caster's hazard rating. Each cast
 * resets the poison timer, rolls a new duration and records the source.
 */
using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Envenom : Skill {
        public Envenom() : base("Envenom") {
            HitSound = "bump";
            SwingSound = "envenom";
            IsAttack = true;
            DmgScalar = 0.5;
            Desc = "Deals damage equal to your level every turn";
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            int? damage = Combat.ResolvePhysicalAttack(source, target, DmgScalar);
            // A null damage makes this lifted comparison false, so only a real value of zero or
            // less counts as failure.
            if (damage <= 0) {
                // Fail if damage is invalid
                return GetResult(false, null);
            }
            // inflict the condition
            Combat.InflictCondition(source, target, "Poison");
            if (source.GetName() == "Imp") {
                target.PoisonStrength = Engine.Player.Level;
            } else {
                target.PoisonStrength = HazardRating.Get(source.GetName());
            }
            target.PoisonedTime = 0;
            // The duration is 5 turns plus a roll from Rng.RandInt(0, 5), and the elapsed time
            // restarts at 0 above.
            target.PoisonDuration = 5 + Rng.RandInt(0, 5);
            target.PoisonSource = source;
            return base.Resolve(source, target);
        }
    }
}
