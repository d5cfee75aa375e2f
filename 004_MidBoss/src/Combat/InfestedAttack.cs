/*
 * Defines a piercing, non-pausing magic attack for an infestation's explosion. It has
 * ResolveWhenDead set and no animation, credits its messages to the infesting mobile, and scales
 * its base damage range by fixed factors.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
	/// <summary>
	/// Attack object representing damage inflicted by an infestation's explosion.
	/// </summary>
	public class InfestedAttack : MagicAttack
	{
		/// <summary>
		/// Mobile credited in hit and miss messages whenever the caller passes no message source.
		/// </summary>
		private IMobile infestationSource;
		
		public InfestedAttack(IMobile source, IAttackable target, IMobile infestationSource) : base(source, target)
		{
			this.Verb = "exploded";
			this.Piercing = true;
			this.ResolveWhenDead = true;
			this.Animation = null;
			this.infestationSource = infestationSource;
		}

		protected override string GetHitMessage(int damage, IMobile messageSource = null) {
			return base.GetHitMessage(damage, messageSource ?? infestationSource);
		}

		protected override string GetMissMessage(IMobile messageSource = null) {
			return base.GetMissMessage(messageSource ?? infestationSource);
		}

		protected override void DamageTarget(int dam, bool criticalHit) {
			// Missing or already-dead targets take no damage.
			if (Target == null || Target.IsDead) { return; }
			base.DamageTarget(dam, criticalHit);
		}

		protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			// Only the min and max bounds are scaled, each rounded separately; defense passes
			// through unchanged.
			return base.CalculateDamage(Calc.Round(baseMinDmg * Carrion.MinDamageFactor),
				Calc.Round(baseMaxDmg * Carrion.MaxDamageFactor),
				baseDefense);
		}

		public override bool Pauses { get { return false; } }
	}
}
