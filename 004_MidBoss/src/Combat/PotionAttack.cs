/*
 * Thrown attack that deals no damage. On a hit against a valid mobile, it applies the thrown
 * potion to the target, makes the target aggro if the potion is not beneficial, and identifies the
 * potion when the player threw it.
 */
using System;
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.Items.Potions;

namespace MidBoss.Combat
{
    public class PotionAttack : ThrowAttack
    {
        public PotionAttack(IMobile source, IAttackable target, Func<IItem> item) : base(source, target, item)
        {
            InflictDamage = false;
        }

        protected override void ResolveAttack()
        {
            // The base resolution sets WasHit, so the potion may only be applied after it.
            base.ResolveAttack();
            
            if (WasHit)
            {
                var potion = Item() as BasePotion;
                var m = Target as IMobile;
                        
                if (potion != null && m != null && IsValidTarget(Target, Source))
                {
                    if (!potion.Beneficial)
                    {
                        m.TryAggroOn(Source);
                    }

                    potion.OnUse(m);

                    // Only throws made by the player identify the potion.
                    if (Source.IsPlayer)
                    {
                        potion.Discover();
                    }
                }
            }
        }
        
        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // Uses the melee damage calculation without the thrown-item scaling.
            return BaseCalculateDamage(baseMinDmg, baseMaxDmg, baseDefense);
        }
    }
}
