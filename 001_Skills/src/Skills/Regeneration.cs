/*
 * Regeneration is a passive skill that heals the source by half its Con, rounded away from zero,
 * and always by at least 1.
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Regeneration : Skill {
        public Regeneration() : base("Regeneration") {
            IsAttack = false;
            Passive = true;
            Desc = "Regenerate HP every turn";
            Cost = 0;
            Range = 0;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            // For example, Con 5 gives 2.5, which rounds to 3. Con 0 or 1 still heals 1.
            source.Heal(Math.Max((int)Math.Round(source.Con / 2.0, MidpointRounding.AwayFromZero), 1), false);
            return base.Resolve(source, target);
        }
    }
}
