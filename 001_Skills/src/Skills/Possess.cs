/*
 * Possess marks a target with the "Vessel" condition. It fails with the "nope" sound if the mark
 * is already there, so the condition is never applied twice.
 */
using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Possess : Skill {
        public Possess() : base("Possess") {
            HitSound = "possess";
            Desc = "Possess target after death";
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            if (target.HasCondition("Vessel")) {
                return GetResult(false, "nope");
            }
            // inflict the condition
            Combat.InflictCondition(source, target, "Vessel");
            return base.Resolve(source, target);
        }
    }
}
