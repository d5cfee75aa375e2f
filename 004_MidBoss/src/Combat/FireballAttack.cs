/*
 * One target's share of a fireball: a magic attack with accuracy lowered by Fireball.MissChance, a
 * damage range scaled by the fireball's factors and counted as fire damage, which may burn the
 * target before the damage lands.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Combat
{
	/// <summary>
	/// One target of a fireball: magic damage at the fireball's factors and accuracy penalty, with a chance to burn.
	/// </summary>
	public class FireballAttack : MagicAttack
	{
		public FireballAttack(IMobile source, IAttackable target)
			: base(source, target, -Fireball.MissChance) {
			this.Verb = "scorched";
			this.HitstopStyle = HitstopStyle.AoE;
		}

		protected override IEnumerable<DamageType> CountsAsDamage {
			get { yield return DamageType.Fire; }
		}

		protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			return base.CalculateDamage(Calc.Round(baseMinDmg * Fireball.MinDamageFactor), Calc.Round(baseMaxDmg * Fireball.MaxDamageFactor), baseDefense);
		}

		protected override void DamageTarget(int dam, bool criticalHit) {
			if (Target == null || Target.IsDead) { return; }

			IMobile targetMobile = Target as IMobile;
			var rand = targetMobile != null ? targetMobile.Random : Source.Random;

			// Burn is rolled on the target's random source when the target is a mobile, else on
			// the caster's, and the status text shows only when Buffs.Add accepts the new
			// six-second Burn.
			if (rand.NextDouble() < Fireball.BurnChance && Target.Buffs.Add(new Burn(TimeSpan.FromSeconds(6), Source))) {
				Engine.DamageParticles.AddStatus("Burning", Target);
			}
			base.DamageTarget(dam, criticalHit);
		}
	}
}
