/*
 * Ethereal is a passive skill that has a 10% chance to negate physical damage. It logs the
 * negation on success and otherwise returns a failed result.
 */
using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Ethereal : Skill {
        public Ethereal() : base("Ethereal") {
            Cost = 0;
            Passive = true;
            Desc = "10% chance to negate physical damage";
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            if (MidBossMath.Success(0.1)) {
                string name = Engine.GetName(source);
                Engine.Log($"{name} negated all damage!");
                // The base result carries HitSound, which is never set here, so a success comes
                // with no sound.
                return base.Resolve(source, target);
            }
            return GetResult(false, null);
        }
    }
}
