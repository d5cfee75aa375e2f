/*
 * A charge melee attack at 0.25 lower accuracy whose trail is a stab with blunt hit sparks.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class ChargeAttack : MeleeAttack
    {
        public ChargeAttack(IMobile source, IAttackable target)
            : base(source, target, -0.25)
        {
            Verb = "charged";
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return new StabWeaponEmitter(Source, Target)
            {
                HitSparkType = HitSparkType.Blunt
            };
        }
    }
}
