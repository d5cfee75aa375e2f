/*
 * Chop is a reach-2 physical strike with a 3.0 damage scalar and a cost of 11. Resolve makes one
 * physical attack and then reports success with the hit sound.
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Chop : Skill {
        public Chop() : base("Chop") {
            HitSound = "bump";
            SwingSound = "swing";
            IsAttack = true;
            DmgScalar = 3.0;
            Magical = false;
            Desc = "A devastating attack with reach";
            Cost = 11;
            Range = 2;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            // The damage result is ignored, so Chop reports success whether or not the blow lands.
            Combat.ResolvePhysicalAttack(source, target, DmgScalar);
            return base.Resolve(source, target);
        }
    }
}
