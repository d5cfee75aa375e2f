 /*
  * Melee attack that may set the target on fire. Target queues a FlameStrikeAttack whose start
  * runs Started. Started cancels on a non-melee action or a target that is no longer valid, then
  * resolves the hit. On success it may apply a Burn effect, log it, show a status particle and
  * tell the attack's flame animation that the target caught fire.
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
	[Ability(ItemPrefix = "Flaming")] 
	public class FlameStrike : Ability {
        #region Fields
        #endregion
        #region Properties
        public override string CardText {
            get { return "Lighting things on fire"; }
        }
        #endregion
        #region Constructors
        public FlameStrike(IMobile owner)
            : base(owner, "Flame Strike", "abilityicon_flame_strike", false, false, true, 1, 5, 0, false, false, true, true, true, true, 0) {
        }
        #endregion
        #region Methods
        public override bool Target(MidBoss.Combat.IAttackable target, IMobile source) {
            if (!IsValidTarget(target, source)) { return false; }

            var attack = new FlameStrikeAttack(source, target);
            attack.OnStart += (action) => { Started(action, target, source); };
                        
            ActiveActions.AddToQueue(attack);
            return true;
        }

        private void Started(MidBoss.Combat.GameAction action, MidBoss.Combat.IAttackable target, IMobile source) {
            MeleeAttack attack = action as MeleeAttack;
            if (attack == null) { action.Cancel(); return; }
            if (!IsValidTarget(target, source)) { action.Cancel(); return; }
            var mob = target as IMobile;
            if (attack.Resolve()) {
                // Burn needs a mobile target, a passing 35% roll, a living target and Buffs.Add
                // accepting the effect, checked in that order; a failed roll or a refused Add logs
                // nothing.
                if (mob != null && source.Random.NextDouble() < 0.35 && !mob.IsDead && mob.Buffs.Add(new StatusEffects.Burn(TimeSpan.FromSeconds(7), source))) {
                    GameLog.Write(Engine.Colors.GetLogColor(false, source, mob), Entity.FormatName(source, false, null, false) + " set " + Entity.FormatName(mob, true, source) + " on fire.");
                    Engine.DamageParticles.AddStatus("Burning", mob);
                    // Only a FlameStrikeAnimation has the SetOnFire flag; any other animation type
                    // is left alone.
                    var anim = attack.Animation as FlameStrikeAnimation;                        
                    if (anim != null) { anim.SetOnFire = true; }
                }
            }
        }

        protected override string GetDesc() { return "Attack which has a 35% chance to burn your foe for 7 turns. " + StatusEffects.Burn.EffectDesc; }
        /// <summary>
        /// Same damage range as a plain melee attack.
        /// </summary>
        public override int GetMinDamage() { return MeleeAttack.GetMinDamage(Owner, true, false); }
        public override int GetMaxDamage() { return MeleeAttack.GetMaxDamage(Owner, true, false); }
        public override string GetDamageType() { return BaseAttack.DamageTypeToString(DamageType.Physical, true); }
        #endregion
	}
}
