using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    /// <summary>
    /// A slashing melee attack that also counts as fire damage.
    /// </summary>
    public class FlameStrikeAttack : MeleeAttack
    {
        protected override IEnumerable<DamageType> CountsAsDamage
        {
            get { yield return DamageType.Fire; }
        }

        public FlameStrikeAttack(IMobile source, IAttackable target)
            : base(source, target)
        {
            // Replaces the animation the base constructor may have set. The base OnStart handler
            // only adds a trail when the animation is an AttackAnimation.
            this.Animation = new Graphics.FlameStrikeAnimation(this);
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return new SlashWeaponEmitter(Source, Target, false)
            {
                HitSparkType = HitSparkType.Bladed
            };
        }

    }
}
