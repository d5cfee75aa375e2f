/*
 * Life Leech makes one magic attack at half damage and heals the caster by the amount it dealt. It
 * keeps the default range of 1 and costs 3.
 */
using MidBossClassic.Mobs;

namespace MidBossClassic.Skills {
    public class LifeLeech : Skill {
        public LifeLeech() : base("Life Leech") {
            HitSound = "bump";
            SwingSound = "envenom";
            IsAttack = true;
            DmgScalar = 0.5;
            Magical = true;
            Desc = "Leech opponent's HP";
            Cost = 3;
        }

        public override SkillResult Resolve(Mobile source, Mobile target) {
            // The damage returned by the attack is the heal amount, so a miss that deals 0 heals
            // nothing.
            int damage = Combat.ResolveMagicAttack(source, target, DmgScalar);
            // heal
            source.Heal(damage, true);
            return base.Resolve(source, target);
        }
    }
}
