/*
 * A melee slam at 0.20 lower accuracy that scales the damage range up, for example min 4 and max
 * 10 become 5 and 15, and that draws no weapon trail.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class BodySlamAttack : MeleeAttack
    {

        public BodySlamAttack(IMobile source, IAttackable target)
            : base(source, target, -0.20)
        {
            Verb = "slammed";
        }

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            return base.CalculateDamage(Calc.Round(baseMinDmg * 1.25), Calc.Round(baseMaxDmg * 1.5), baseDefense);
        }
        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return null;
        }

    }
}
