/*
 * A melee attack that reports its action as "dove at", deals reduced damage and shows a
 * blunt-spark slash trail.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
	public class DiveAttackAttack : MeleeAttack
	{
		public DiveAttackAttack(IMobile source, IAttackable target) 
			: base(source, target) {
			this.Verb = "dove at";
		}

		protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			// Both damage bounds are cut to 80% before the base roll, so a 10–15 range becomes
			// 8–12.
			return base.CalculateDamage(Calc.Round(baseMinDmg * 0.8), Calc.Round(baseMaxDmg * 0.8), baseDefense);
		}

		public override IWeaponEmitter CreateWeaponTrailEmitter() {
			return new SlashWeaponEmitter(Source, Target, false) { HitSparkType = HitSparkType.Blunt };
		}
	}
}
