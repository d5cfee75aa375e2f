 /*
  * Toggle ability that spends stamina for reduced incoming damage. ToggleState keeps the Guarding
  * buff and a guard particle emitter in step with the toggle. Switching on starts the emitter and
  * adds the buff. Switching off stops the emitter, plays a power-down sound unless silent and
  * removes the buff by name. GetReduction gives the share of incoming damage to cut for a mobile.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System;
 using System.Collections.Generic;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities {
	[Ability(ItemPrefix = "Guardian's")]
    [WildMagic(false)]
    public class Guard : Ability {
		#region Fields
        public const int StaminaPerTurn = 3;
        public const double DamageReductionNormal = 0.25d;
        public const double DamageReductionShield = 0.40d;       
        /// <summary>
        /// The emitter started on toggle-on, kept so toggle-off can mark it done.
        /// </summary>
        private RandomEmitter emitter;
		#endregion

		#region Properties

		#endregion

		#region Constructors
        public Guard(IMobile owner)
            : base(owner, "Guard", "abilityicon_guard", false, true, false, 0, StaminaPerTurn, 0, true, false, true, false, true, true, toggle: true)
        {
        }
		#endregion

		#region Methods
        public override bool ShouldNpcUse(IMobile target) {
            // NPCs guard only with at least 30% of their stamina left; for example, a maximum of
            // 50 needs 15 or more.
            if (Owner == null || Owner.Stamina == null) { return false; }
            return Owner.Stamina.Current >= Owner.Stamina.Max * 0.30f;
        }

        public override void ToggleState(bool silent) {
            base.ToggleState(silent);
            if (ToggledOn) {
              // Without an owner, turning on changes the toggle but starts no emitter and adds no
              // buff.
              if (Owner != null) {
                  this.emitter = new RandomEmitter(Owner, Resources.GetTexture("particle_guard"), BlendState.Additive) { Rotate = false, SizeRandomMin = 0.67f, SizeRandomMax = 0.90f, FadeInEnergy = 0.8f, FadeOutEnergy = 0.5f, RandomizedEmit = false, EmitInterval = TimeSpan.FromSeconds(1.25), EnergySpeed = 0.5f, Alpha = 0.7f };
                  this.emitter.Start();
                  if(Owner.Buffs != null){
                    Owner.Buffs.Add(new Guarding());
                  }
              }
            }else{
                if(this.emitter != null){
                    this.emitter.Done = true;
                }
                Sound snd = Resources.GetSound("sound_powerdown");
                if (snd != null && !silent) {
                    snd.Play();
                }
                if(Owner != null && Owner.Buffs != null){
                    Owner.Buffs.Remove(Guarding.BuffName);
                }
            }
        }

        protected override string GetDesc() { return string.Format("Guard yourself, draining stamina each turn but reducing incoming damage by {0}, or {1} if a shield is equipped. This is a toggle ability that stays active after toggling it on until you toggle it off or run out of stamina.", DamageReductionNormal.ToPercentage(), DamageReductionShield.ToPercentage()); }

        /// <summary>
        /// Players with any BaseShield equipped get 0.40; other players and all non-players get
        /// 0.25. Only the player's equipment is checked.
        /// </summary>
        public static double GetReduction(IMobile mobile) {
            if (mobile != null && mobile.IsPlayer && Engine.Player != null && Engine.Player.Equipment != null) {
                foreach (IItem item in Engine.Player.Equipment) {
                    if (item is BaseShield) {
                        return DamageReductionShield;
                    }
                }
            }
            return DamageReductionNormal;
        }
        #endregion
	}
}
