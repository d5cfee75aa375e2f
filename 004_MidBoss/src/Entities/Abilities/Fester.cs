 /*
  * Melee attack that may infect the target with disease. Target queues a MeleeAttack with Started
  * on its start. Started cancels when the action is not a melee attack or the target is no longer
  * valid, then resolves the attack. On a hit against a mobile it rolls for the Diseased effect and
  * logs the outcome.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.Abilities {
	[Ability(ItemPrefix = "Festering")] 
	public class Fester : Ability {
        #region Fields
        #endregion
        #region Properties
        public override string CardText {
            get { return "Spreading disease"; }
        }
        #endregion
        #region Constructors
        public Fester(IMobile owner)
            : base(owner, "Fester", "abilityicon_fester", false, false, true, 1, 3, 0, false, false, true, true, true, true, 0) {
        }
        #endregion
        #region Methods

        public override bool Target(MidBoss.Combat.IAttackable target, IMobile source) {
            if (!IsValidTarget(target, source)) { return false; }
            var attack = new MeleeAttack(source, target);
            attack.OnStart += (action) => { Started(action, target, source); };                        

            ActiveActions.AddToQueue(attack);
            return true;
        }

        private void Started(MidBoss.Combat.GameAction action, MidBoss.Combat.IAttackable target, IMobile source) {
            MeleeAttack attack = action as MeleeAttack;
            if (attack == null) { action.Cancel(); return; }
            // Validity is checked again here because the attack runs later from the action queue.
            if (!IsValidTarget(target, source)) { action.Cancel(); return; }
            var mob = target as IMobile;            
            if (attack.Resolve()) {
                // Non-mobile targets take the hit but never get a disease roll or a log line.
                if (mob != null) {
                    // Conditions short-circuit in order: the 35% roll, then the target still being
                    // alive, then Buffs.Add accepting the effect. Any failure, including a refused
                    // Add, logs the failed-infection line.
                    if (source.Random.NextDouble() < 0.35 && !mob.IsDead && mob.Buffs.Add(new StatusEffects.Diseased(source))) {
                        GameLog.Write(Engine.Colors.GetLogColor(false, source, mob), Entity.FormatName(source, false, null, false) + " infected " + Entity.FormatName(mob, true, source) + " with disease.");
                        Engine.DamageParticles.AddStatus("Diseased", target);
                    } else {
                        GameLog.Write(Engine.Colors.GetLogColor(false, source, mob), Entity.FormatName(source, false, null, false) + " failed to infect " + Entity.FormatName(mob, true, source) + " with disease.");
                    }
                }
            }
        }

        protected override string GetDesc() { return "Attack which has a 35% chance to disease your foe for 10 turns. " + StatusEffects.Diseased.BuffDescPartial; }
        /// <summary>
        /// Same damage range as a plain melee attack.
        /// </summary>
        public override int GetMinDamage() { return MeleeAttack.GetMinDamage(Owner, true, false); }
        public override int GetMaxDamage() { return MeleeAttack.GetMaxDamage(Owner, true, false); }
        public override string GetDamageType() { return BaseAttack.DamageTypeToString(DamageType.Physical, true); }
        #endregion
	}
}
