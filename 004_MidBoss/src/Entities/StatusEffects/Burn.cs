/*
 * Damage-over-time debuff that deals fire damage on each tick, scaled by the target's maximum
 * health and by Intensity, which rises as stacks are added. The amount then goes through the same
 * multiplier and damage-reduction steps that attacks use. Start writes a log line for a player
 * target and builds a flame emitter through ReloadGraphics, and End stops that emitter.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.GUI;
using Galsavel.Framework.Xna;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects
{
	public class Burn : StatusEffect
    {
        #region Constants

        // Info
        private const string name = "Burn";
        private const string soundAsset = "sound_burning";

        // STACKING
        private const StatusStackType stacking = StatusStackType.Intensity;
        
        // Burn Info
        public const double BurnPercentage = 0.02;

		#endregion

		/// <summary>
		/// Particle emitter bound to the current target. ReloadGraphics replaces it and End marks
		/// it done.
		/// </summary>
		private BurningEmitter emitter;

        /// <summary>
        /// With no arguments, the burn lasts six seconds and has no source.
        /// </summary>
        public Burn() :
            this(TimeSpan.FromSeconds(6d))
        {}

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

            if (this.Target != null)
            {
				// The old emitter is marked done before a new one is built, so a reload never
				// leaves two flame effects running.
				if (this.emitter != null)
				{
					this.emitter.Done = true;
				}

                this.emitter = new BurningEmitter(this.Target);

                this.emitter.Start();
			}
		}

		#region Constructors

		public Burn(TimeSpan duration, IEntity source = null) :
			base(source, name, "status_burn", stacking, duration, false)
        {}

		#endregion

		public override void Start()
        {
			base.Start();

			if (this.Target != null && this.Target.IsPlayer)
			{
		        GameLog.Write(Engine.Colors.DetrimentalLog, "You are burning!");
			}

			this.ReloadGraphics();
        }

        public override bool End(bool possessing)
        {
			bool result = base.End(possessing);

			if (this.Target != null)
			{
                if (result && this.Target.IsPlayer)
                {
                    GameLog.Write("You are no longer burning.");
                }
            }

			if (this.emitter != null)
			{
				this.emitter.Done = true;
			}

			return result;
        }

        public override void Tick()
        {
            if (this.Target == null)
            {
                return;
            }

            base.Tick();

	        // The caster used for multipliers and reduction is the first source that is a
	        // player-controlled mobile, or null when there is none.
	        IMobile caster = this.Sources.Where(s => s is IMobile && ((IMobile) s).IsPlayer).Select(s => (IMobile) s).FirstOrDefault();

	        // Example: maximum health 120 with 2 stacks gives 120 × 0.02 × 2 = 4.8, which rounds
	        // to 5. Max keeps the damage at 1 or more before multipliers apply.
	        int damage = System.Math.Max(1, Calc.Round(this.Target.Health.Max * BurnPercentage * this.Intensity));

            damage = Calc.Round(damage * BaseAttack.GetDamageMultiplier(caster, Target, DamageType.Fire));

            damage = BaseAttack.ApplyDamageReduction(caster, Target, damage, DamageType.Fire);

            if (this.Target.IsPlayer)
			{
		        GameLog.Write(Engine.Colors.GetLogColor(false, null, this.Target), "Burn inflicts " + damage + " damage!");

                if (this.BurnSound != null)
                {
                    this.BurnSound.Play();
                }
            }

            // The attacker passed is the first source cast to IMobile, which may be null, while
            // allSources hands every source to TakeDamage.
            this.Target.TakeDamage(damage, false, false, DamageType.Fire, RandomVector.Vector2(), this.Sources.FirstOrDefault() as IMobile, allSources: this.Sources);
        }

        protected override string GetDesc() => EffectDesc;

        #region Properties

        public Sound BurnSound => Resources.GetSound(soundAsset);

        public static string EffectDesc => "Burn inflicts " + BurnPercentage.ToPercentage(1) + " of target's maximum health per stack as fire damage " +
                                 "at the start of every turn.";

        #endregion
    }
}
