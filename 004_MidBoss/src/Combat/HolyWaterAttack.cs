/*
 * Thrown attack that adds bonus damage against undead mobiles, then hands the raised value to the
 * normal thrown-attack damage step.
 */
using System;
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Combat
{
    public class HolyWaterAttack : ThrowAttack
    {
        public HolyWaterAttack(IMobile source, IAttackable target, Func<IItem> item) : base(source, target, item) { }

        protected override void DamageTarget(int dam, bool criticalHit)
        {
            var m = Target as IMobile;

            if (m != null && m.Type.HasFlag(CreatureType.Undead))
            {
                // Example: an undead with 50 max health takes 30 + Round(15) = 45 extra; one with
                // no health object takes 30 extra.
                dam += 30 + (m.Health != null ? Calc.Round(m.Health.Max * 0.3) : 0);
            }

            base.DamageTarget(dam, criticalHit);
        }
    }
}
