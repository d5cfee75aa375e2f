/*
 * Drives a spear throw on the attacker. A sine-eased wind-up tilts the source to 0.33, then a fast
 * exponential thrust swings it to -0.4 while a BoneSpearEmitter plays. The animation ends only
 * when the emitter reports that its pre-attack phase is done, or when it is cancelled.
 */
using System;
using MidBoss.Combat;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;

namespace MidBoss.Graphics
{
	public class BoneSpearAnimation: Animation
	{
		BaseAttack attack;
		bool ended = false;
		BoneSpearEmitter emitter;

		int stage = 0;

		TimeSpan windUpDuration = TimeSpan.FromSeconds(0.3);
		EasingFormula windUpEase = new SineEase();
		TimeSpan throwDuration = TimeSpan.FromSeconds(0.13);
		EasingFormula throwEase = new ExponentialEase(4);

		public BoneSpearAnimation(BaseAttack attack):
			base(AnimationType.Attack, attack.Source, TimeSpan.FromSeconds(-1))
		{
			this.attack = attack;
			// Cancels any still-running animation on the source before taking its place.
			if(attack.Source.Animation != null && !attack.Source.Animation.Ended)
			{
				attack.Source.Animation.Cancel();
			}
			attack.Source.Animation = this;
		}

		public override void Start()
		{
			base.Start();
		}
		void StartEmitter()
		{
			if(cancelled)
				return;
			// Resolves the hit first, because the emitter is built with WasHit.
			attack.ForceToHitCheck();
			emitter = new BoneSpearEmitter(attack.WasHit, attack.Source, attack.Target);
			emitter.OnFinishPreAttack += FinishedPreAttack;
			emitter.Start();
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			if(stage == 0) // winding up
			{
				var value = Calc.Clamp((float)time.Divide(windUpDuration), 0f, 1f);
				attack.Source.Rotation = Calc.Lerp(0f, 0.33f, windUpEase.EaseF(value));
				if(value >= 1.0f)
				{
					stage = 1;
					attack.Source.Rotation = 0.33f;
					StartEmitter();
				}
			}
			else if(stage == 1) // thrusting
			{
				// Thrust time is measured from the end of the wind-up. At time 0.365 s, t is 0.065
				// s and progress is 0.5.
				var t = time - windUpDuration;
				var value = Calc.Clamp((float)t.Divide(throwDuration), 0f, 1f);
				attack.Source.Rotation = Calc.Lerp(0.33f, -0.4f, throwEase.EaseF(value));
			}
		}

		void FinishedPreAttack()
		{
			ended = true;
			attack.Source.Rotation = -.4f;
		}

		public override bool Ended
		{
			get
			{
				// Needs both the base timing and either cancellation or the emitter's callback.
				return base.Ended && (cancelled || ended);
			}
		}
	}
}
