/*
 * Non-piercing magic missile with default hitstop. It does not use MagicMissileAttack's reduced
 * damage range.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class MagicArrowAttack : MagicMissileAttack
    {
        public MagicArrowAttack(IMobile source, IAttackable target, float rotation, IEntity animSource = null) : base(source, target, rotation, animSource)
        {
            Piercing = false;
            Verb = "magic arrowed";
            HitstopStyle = HitstopStyle.Default;
        }
        
        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // Computes damage from the unreduced base range, the attack's multiplier and the
            // target's magical gear reduction, using the source's random generator.
            return CalculateDamage(Source.Random, baseMinDmg, baseMaxDmg, damageMultiplier, GetGearDamageReduction(Target, DamageType.Magical), baseDefense);
        }
    }
}
