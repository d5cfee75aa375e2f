/*
 * Thrown attack that deals no damage of its own. On a hit against a valid mobile, it makes a
 * non-friendly target aggro on the thrower and then applies the thrown icon's use effect to it.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.Items.Icons;

namespace MidBoss.Combat
{
    public class IconAttack : ThrowAttack
    {
        public IconAttack(IMobile source, IAttackable target, Func<IItem> item) : base(source, target, item)
        {
            InflictDamage = false;
        }
        
        protected override void ResolveAttack()
        {
            // The base resolution is what sets WasHit, so the icon effect can only be checked
            // after it.
            base.ResolveAttack();
            
            if (WasHit)
            {
                var icon = Item() as BaseIcon;
                var m = Target as IMobile;
                        
                if (icon != null && m != null && IsValidTarget(Target, Source))
                {
                    if (!Mobile.IsFriendly(m, Source))
                    {
                        m.TryAggroOn(Source);
                    }

                    // The third argument passes whether the target is not friendly to the source.
                    icon.OnUse(m, null, !Mobile.IsFriendly(m, Source));
                }
            }
        }
        
        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // Skips the thrown-item scaling in ThrowAttack and uses the melee calculation
            // directly.
            return BaseCalculateDamage(baseMinDmg, baseMaxDmg, baseDefense);
        }
    }
}
