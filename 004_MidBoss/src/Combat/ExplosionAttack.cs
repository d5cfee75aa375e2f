/*
 * Defines a melee attack that can crit and deals damage equal to the source's health, or zero when
 * the source is null.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
	public class ExplosionAttack : MeleeAttack
	{
		public ExplosionAttack(IMobile source, IAttackable target)
			: base(source, target, hitSoundAsset: "sound_critical", canCrit: true) {
			this.Verb = "exploded";

			this.Animation = new StaminaBuffAnimation(source, null, Resources.GetSound("sound_stamina").Duration.Multiply(2));
			// The attack is not removed when its source dies, so it can still land.
			this.RemoveOnSourceDeath = false;
		}

		protected override int CalculateDamage() {
			if (Source == null) { return 0; }
			return (BaseAttribute)Source.Health;
		}
	}
}
