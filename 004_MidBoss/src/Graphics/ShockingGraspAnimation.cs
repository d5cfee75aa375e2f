/*
 * Melee animation for a shocking grasp. An electric emitter covers the attacker through wind-up
 * and attack. On a hit, the target gets shock and electric emitters, a shake and a sound. The base
 * recover phase is then delayed by shockTime.
 */
using System;
using Galsavel.Framework;
using MidBoss.Combat;

namespace MidBoss.Graphics
{
	public class ShockingGraspAnimation : MeleeAnimation
	{
		TimeSpan shockTime = TimeSpan.FromSeconds(0.5);
		bool startRecoverCalled;
		public bool SourceEmitter = true;
		public bool TargetEmitter = true;
		public float Pitch;

		public bool ShowShockEmitter = true;
		public bool ShakeTarget = true;
		public float ShakeScalar = 1;

		public ShockingGraspAnimation(BaseAttack attack)
			: base(attack)
		{
			// Extends recovery to cover the pause that AnimateRecover inserts before the base
			// recovery starts.
			RecoverTime += shockTime;
			attackDirSubtract = 0.25f;
		}

		protected override void StartWindUp()
		{
			base.StartWindUp();

			if (cancelled)
				return;

			ElectricEmitter e = new ElectricEmitter(Attack.Source, AttackTime + WindUpTime);
			e.Start();
		}

		protected override void StartRecover()
		{
			// Base StartRecover is deliberately deferred to AnimateRecover, which calls it after
			// shockTime even on a cancel or miss.
			if (cancelled || !Attack.WasHit)
				return;

			TimeSpan shockTime = this.shockTime;

			if (ShowShockEmitter)
			{
				ShockEmitter e = new ShockEmitter(Attack.Target, shockTime);
				e.Start();
			}

			if (ShakeTarget)
				Attack.Target.Shake(5 * ShakeScalar, shockTime.Multiply(2), false, true);

			ElectricEmitter s = new ElectricEmitter(Attack.Target, shockTime);
			s.Start();

			var snd = Resources.GetSound("sound_shock");
			if (snd != null)
				snd.Play(1, 0, Pitch);

			Parent.DisplayPosition = to;
			Parent.Height = 0;
		}

		protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
		{
			if (time < shockTime)
				return;

			if (!startRecoverCalled)
			{
				startRecoverCalled = true;
				base.StartRecover();
			}

			// Subtracting shockTime makes the base recover clock start at zero.
			base.AnimateRecover(time - shockTime, elapsed);
		}
	}
}
