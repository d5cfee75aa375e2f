/*
 * Defines a fire-typed magic attack that cannot crit, uses area-style hitstop and doesn't pause.
 * It may put a six-second burn on a living target before dealing damage that scales with the
 * source's force.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using System;

namespace MidBoss.Combat
{
	public class InfernoAttack : MagicAttack
	{
		protected override string HitSoundAsset {
			get { return "sound_burning"; }
		}

		public InfernoAttack(IMobile source, IAttackable target) 
			: base(source, target, canCrit: false) {
			this.Verb = "burned";
			this.HitstopStyle = HitstopStyle.AoE;
		}

		protected override void DamageTarget(int dam, bool criticalHit) {
			if (Target == null || Target.IsDead) { return; }

			IMobile targetMobile = Target as IMobile;
			// A target that isn't a mobile has no generator of its own, so a fresh Mersenne
			// Twister is made for the roll.
			var rand = targetMobile != null ? targetMobile.Random : new Galsavel.Framework.Random.MersenneTwister();

			if (rand.NextDouble() < Inferno.BurnChance) {
				Target.Buffs.Add(new Burn(TimeSpan.FromSeconds(6), Source));
				Engine.DamageParticles.AddStatus("Burning", Target);
			}
			base.DamageTarget(dam, criticalHit);
		}

		protected override int CalculateDamage() {
			// Ceiling rounds any fraction up, so a raw 3.2 becomes 4.
			return Calc.Ceiling(Inferno.MinForceDamage + (BaseAttribute)Source.Force * Inferno.ForceMultiplier);
		}

		public override bool Pauses { get { return false; } }

		protected override DamageType DamageType {
			get { return DamageType.Fire; }
		}
	}
}
