/*
 * Melee attack that attaches an Infected status, tied to the attacker, once its hit check
 * succeeds, and takes that status off again when the attack finishes. It draws a bladed stab
 * trail.
 */
using System.Collections.Generic;
using Galsavel.Framework.Random;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class InfectionAttack : MeleeAttack
    {
        private Infected infection;
        
        public InfectionAttack(IMobile source, IMobile target) : base(source, target, 0, true, true)
        {
            Verb = "infected";
        }

        protected override bool CheckToHit()
        {
            var result = base.CheckToHit();

            if (result)
            {
                // The buff is created only on a successful hit. After a miss, infection stays null
                // and Finish has nothing to remove.
                infection = new Infected(Source);
                
                Target.Buffs.Add(infection);
            }
            
            return result;
        }

        public override void Finish()
        {
            // Each part is checked so that Finish still reaches base.Finish when the target or its
            // buffs are gone.
            if (Target != null && Target.Buffs != null && infection != null)
            {
                Target.Buffs.Remove(infection);
            }
            
            base.Finish();
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return new StabWeaponEmitter(Source, Target)
            {
                HitSparkType = HitSparkType.Bladed,
            };
        }
    }
}
