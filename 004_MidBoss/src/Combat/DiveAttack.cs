/*
 * A melee attack that reports itself as "dove at", scales damage down before the base calculation
 * and draws a slash trail with blunt sparks.
 */
using Galsavel.Framework;
using Galsavel.Framework.Graphics;
using Galsavel.Framework.Maps;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class DiveAttack : MeleeAttack
    {
        #region Constructors

        public DiveAttack(IMobile source, IAttackable target)
            : base(source: source, target: target)
        {
            Verb = "dove at";
        }

        #endregion

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // Both bounds shrink to 80% and defense passes through unchanged; 10–20 becomes 8–16.
            return base.CalculateDamage((baseMinDmg * 0.80).Round(), 
                (baseMaxDmg * 0.80).Round(), baseDefense);
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            // Source and Target must implement IEntity, or these casts throw.
            return new SlashWeaponEmitter((IEntity)Source, (IEntity)Target, false)
            {
                HitSparkType = HitSparkType.Blunt
            };
        }
    }
}
