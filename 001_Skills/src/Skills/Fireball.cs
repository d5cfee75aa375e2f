/*
 * Fireball is a ranged magic attack that costs 8 and has a range of 4. Resolve makes three
 * separate magic attacks at a 2.0 damage scalar each. It ignores their results, so the cast always
 * reports success.
 */
using System;

using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class Fireball : Skill {
        public Fireball() : base("Fireball") {
            HitSound = "fireball";
            SwingSound = "magic";
            IsAttack = true;
            DmgScalar = 2.0;
            Magical = true;
            Desc = "Cast a fireball for massive damage";
            Cost = 8;
            Range = 4;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            // attack three times!!
            Combat.ResolveMagicAttack(source, target, DmgScalar);
            Combat.ResolveMagicAttack(source, target, DmgScalar);
            Combat.ResolveMagicAttack(source, target, DmgScalar);
            return base.Resolve(source, target);
        }
    }
}
