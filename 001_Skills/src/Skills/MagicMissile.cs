/*
 * Magic Missile has a range of 3 and costs 5. It fires three separate magic attacks at a 0.33
 * damage scalar, so the total is spread across three to-hit rolls.
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class MagicMissile : Skill {
        public MagicMissile() : base("Magic Missile") {
            HitSound = "bump";
            SwingSound = "magic";
            IsAttack = true;
            DmgScalar = 0.33;
            Magical = true;
            Desc = "Cast three minor magic missiles";
            Cost = 5;
            Range = 3;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            for (int i = 0; i < 3; i++) {
                Combat.ResolveMagicAttack(source, target, DmgScalar);
            }
            // Success is reported even if every missile misses.
            return base.Resolve(source, target);
        }
    }
}
