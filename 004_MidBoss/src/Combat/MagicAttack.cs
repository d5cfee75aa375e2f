/*
 * Defines the base magic attack: magical damage, configurable sounds, accuracy-versus-evasion hit
 * rolls, and damage drawn from the source's magic range and reduced by resistance. CalculateDamage
 * picks the max, then the min from the max, then a defense value. It passes them to the
 * three-argument overload, which derived attacks override to rescale the range.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using System;
using System.Linq;

namespace MidBoss.Combat
{
	public class MagicAttack : BaseAttack
	{
		public static readonly string DefaultPreSound = "sound_magic";
		public static readonly string DefaultHitSound = "sound_magichit";
		public static readonly string DefaultMissSound = null;
		public static readonly string DefaultCriticalSound = "sound_magiccritical";

		private string customPreAsset;
		private string customHitAsset;
		private string customMissAsset;
		private string customCritAsset;

		/// <summary>
		/// Null or empty custom assets fall back to the static defaults; the default miss sound is
		/// null.
		/// </summary>
		protected override string PreSoundAsset => this.customPreAsset.IsNullOrEmpty() ? DefaultPreSound : customPreAsset;
		protected override string HitSoundAsset => this.customHitAsset.IsNullOrEmpty() ? DefaultHitSound : customHitAsset;
		protected override string MissSoundAsset => this.customMissAsset.IsNullOrEmpty() ? DefaultMissSound : customMissAsset;
		protected override string CriticalSoundAsset => this.customCritAsset.IsNullOrEmpty() ? DefaultCriticalSound : customCritAsset;

		protected override DamageType DamageType {
			get { return DamageType.Magical; }
		}

		public MagicAttack(IMobile source, IAttackable target,
								double accuracyBonus = 0, bool inflictDamage = true, bool canCrit = true,
								string hitSoundAsset = null, string missSoundAsset = null, string critSoundAsset = null,
								int critBonus = 0, string preSoundAsset = null)
			: base(source, target) {
			this.AccuracyBonus = accuracyBonus;
			this.CritBonus = critBonus;
			this.InflictDamage = inflictDamage;
			this.CanCrit = canCrit;

			this.customHitAsset = hitSoundAsset;
			this.customMissAsset = missSoundAsset;
			this.customCritAsset = critSoundAsset;
			this.customPreAsset = preSoundAsset;

			// The magic animation and the trail hook are attached only when Engine.OtherAnimations
			// is on.
			if (Engine.OtherAnimations) {
				this.Animation = new MagicAnimation(this);
				this.OnStart += MagicAttack_OnStart;
			}
		}

		private void MagicAttack_OnStart(GameAction action) {
			// A trail is created at start only if the animation is an AttackAnimation without one,
			// using the overridable factory.
			if (Animation != null && Animation is AttackAnimation && ((AttackAnimation)Animation).WeaponTrail == null) {
				((AttackAnimation)Animation).WeaponTrail = CreateWeaponTrailEmitter();
			}
		}

		public virtual IWeaponEmitter CreateWeaponTrailEmitter() { return null; }

		protected override bool CheckToHit() {
			// A critical roll always hits, skipping the accuracy check.
			if (this.CheckCrit()) { return true; }
			double hitChance = CalculateHitChance(Source, Target, AccuracyBonus);
			return (Source.Random.NextDouble() <= hitChance);
		}

		/// <summary>
		/// Accuracy 80 against evasion 30 with no bonus gives 0.5; the result never drops below
		/// 0.05 and has no upper cap.
		/// </summary>
		public static double CalculateHitChance(IMobile source, IAttackable target, double accuracyBonus) {
			return Math.Max(
				(double)(BaseAttribute)source.Accuracy / 100 - (double)(BaseAttribute)target.Evasion / 100 + accuracyBonus,
				0.05);
		}

		protected override int CalculateDamage() {
			int maxDmg = GetMaxDamage();
			int minDmg = GetMinDamage(maxDmg);
			// With resistance 20, a normal hit faces 14 defense and a crit 8; piercing halves
			// these with integer division to 7 or 4.
			int defense = CriticalHit ? Calc.Round((double)(BaseAttribute)Target.Resistance * .4) : Calc.Round((double)(BaseAttribute)Target.Resistance * .7);
			if (Piercing) { defense /= 2; }
			return CalculateDamage(minDmg, maxDmg, defense);
		}

		protected override int GetMaxDamage() {
			return GetMaxDamage(Source, false, CriticalHit);
		}

		protected override int GetMinDamage(int maxDmg) {
			return GetMinDamage(Source, false, maxDmg, CriticalHit);
		}

		protected virtual int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			// Gear reduction is looked up for Magical damage regardless of the DamageType
			// property.
			return CalculateDamage(Source.Random, baseMinDmg, baseMaxDmg, damageMultiplier,
				GetGearDamageReduction(Target, DamageType.Magical), baseDefense);
		}

		public static int GetMinDamage(IMobile mobile, bool obfuscated, bool crit = false) {
			return GetMinDamage(mobile, obfuscated, GetMaxDamage(mobile, obfuscated, crit), crit);
		}

		public static int GetMinDamage(IMobile mobile, bool obfuscated, int maxDmg, bool crit) {
			if (!crit) { return Math.Min(mobile.MinMagicDamage.CalculateValue(obfuscated), maxDmg); }
			// A crit raises the min halfway toward the max: min 4 and max 10 give 4 + 3 = 7, still
			// capped at the max.
			return Math.Min(
				mobile.MinMagicDamage.CalculateValue(obfuscated) + Math.Max(0, maxDmg - mobile.MinMagicDamage.CalculateValue(obfuscated)) / 2,
				maxDmg);
		}

		public static int GetMaxDamage(IMobile mobile, bool obfuscated, bool crit = false) {
			// Crits do not change the maximum.
			return mobile.MaxMagicDamage.CalculateValue(obfuscated);
		}
	}
}
