/*
 * A magic attack animation made only of particles: the wind-up attaches a magic emitter to the
 * parent for the wind-up time, and the other phases draw nothing of their own.
 */
using System;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using MidBoss.Combat;

namespace MidBoss.Graphics
{
	public class MagicAnimation : AttackAnimation
	{
		public MagicAnimation(BaseAttack attack, TimeSpan windUpTime, TimeSpan attackTime,
		                             TimeSpan recoverTime) : base(attack, windUpTime, attackTime, recoverTime)
		{
		}

		/// <summary>
		/// Wind-up lasts half of the attack's pre-sound, or zero when there is none, and the attack
		/// and recover phases get zero time; for example, a 1 s pre-sound gives a 0.5 s wind-up.
		/// </summary>
		public MagicAnimation(BaseAttack attack) : base(attack, attack.PreSound != null ? attack.PreSound.Duration.Divide(2) : TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero)
		{
		}

		protected override void StartWindUp()
		{
			Parent.AttachEmitter(new MagicEmitter(WindUpTime));
		}

		protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
		{
		}

		protected override void StartAttack()
		{
		}

		protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
		{
		}

		protected override void StartRecover()
		{
			base.StartRecover();
		}

		protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
		{
		}
	}
}
