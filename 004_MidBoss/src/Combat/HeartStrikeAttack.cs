/*
 * A piercing stab with 0.1 extra accuracy, so the target's defense is halved, using bladed hit
 * sparks.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class HeartStrikeAttack : MeleeAttack
    {
        public HeartStrikeAttack(IMobile source, IAttackable target)
            : base(source, target, 0.1)
        {
            Verb = "struck at";
            Piercing = true;
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return new StabWeaponEmitter(Source, Target)
            {
                HitSparkType = HitSparkType.Bladed
            };
        }



    }
}
