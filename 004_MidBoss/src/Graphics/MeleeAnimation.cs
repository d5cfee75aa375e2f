/*
 * Drives attack animations through three timed stages: wind-up, attack and recovery.
 * AttackAnimation works out the stage from elapsed time, calls the subclass Start hook when a
 * stage begins, then calls its Animate hook with the time spent in that stage. If a frame jumps
 * past a stage, the skipped Start hooks still run first. Recovery resolves the attack, and Finish
 * makes sure it has been resolved. MeleeAnimation lunges with hops, and FlameStrikeAnimation adds
 * fire sounds.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public abstract class AttackAnimation : Animation
	{
		private BaseAttack attack;
		private AttackStage lastStage;
		protected Vector2 startPos;
		/// <summary>
		/// resolveCalled stops the attack from being resolved twice, and the Started flags let
		/// later stages and Finish run any Start hook that was skipped.
		/// </summary>
		private bool resolveCalled, windUpStarted, attackStarted, recoverStarted;

		public AttackAnimation(BaseAttack attack, TimeSpan windUpTime, TimeSpan attackTime, TimeSpan recoverTime)
            : base(AnimationType.Attack, attack.Source, windUpTime + attackTime + recoverTime)
		{
			this.attack = attack;
			this.WindUpTime = windUpTime;
			this.AttackTime = attackTime;
			this.RecoverTime = recoverTime;
			this.startPos = this.Parent.DisplayPosition;
		}

		public override void Start()
		{
			base.Start();

			if (Parent != null)
				this.startPos = this.Parent.DisplayPosition;
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			if (this.Stage == AttackStage.WindUp) // wind up
			{
				var windUpTime = this.time;
				if (this.lastStage != AttackStage.WindUp)
				{
					this.StartWindUp();
					this.windUpStarted = true;
				}
				this.AnimateWindUp(windUpTime, elapsed);
			}
			else if (this.Stage == AttackStage.Attack) // attack
			{
				// If we've skipped ahead to stage 2 for some reason,
				// start the wind up animation anyway, otherwise
				// stuff will look weird
				if (!this.windUpStarted)
				{
					this.StartWindUp();
					this.windUpStarted = true;
				}

				// Wind up stage is skipped
				var attackTime = this.time - this.WindUpTime;
				// Clamps elapsed to the time spent inside this stage: with a 0.225 s wind-up, a
				// frame that reaches 0.25 s with 0.05 s elapsed passes only 0.025 s, so the hop
				// gets no time that belonged to the wind-up.
				var attackElapsed = elapsed;
				if (attackElapsed > attackTime)
					attackElapsed = attackTime;

				if (this.lastStage != AttackStage.Attack)
				{
					this.StartAttack();
					this.attackStarted = true;
				}
				this.AnimateAttack(attackTime, attackElapsed);
			}
			else // recovery
			{
				// If we've skipped ahead to stage 3 for some reason,
				// start the wind up and attack animations anyway,
				// otherwise stuff will look weird
				if (!this.windUpStarted)
				{
					this.StartWindUp();
					this.windUpStarted = true;
				}

				if (!this.attackStarted)
				{
					this.StartAttack();
					this.attackStarted = true;
				}

				// Wind up and attack stages are skipped
				var recoverTime = this.time - this.WindUpTime - this.AttackTime;
				var recoverElapsed = elapsed;
				if (recoverElapsed > recoverTime)
					recoverElapsed = recoverTime;
				
				if (this.lastStage != AttackStage.Recover)
				{
					this.StartRecover();
					this.recoverStarted = true;
				}
				this.AnimateRecover(recoverTime, recoverElapsed);
			}
			// The stage is kept so the next frame can see a stage change and run that stage's
			// Start hook.
			this.lastStage = this.Stage;
		}

		protected abstract void StartWindUp();
		protected abstract void AnimateWindUp(TimeSpan time, TimeSpan elapsed);

		protected abstract void StartAttack();
		protected abstract void AnimateAttack(TimeSpan time, TimeSpan elapsed);

		protected virtual void StartRecover()
		{
			resolveCalled = true;
			// The trail and hit sparks play only when Resolve returns true and a weapon trail has
			// been set.
			if (this.attack.Resolve() && WeaponTrail != null)
			{
				WeaponTrail.CriticalHit = attack.CriticalHit;
				WeaponTrail.Start();
				foreach (var emitter in WeaponTrail.CreateHitSparkEmitters())
					emitter.Start();
			}
		}

		protected abstract void AnimateRecover(TimeSpan time, TimeSpan elapsed);

		public override void Finish()
		{
			// A cancelled animation skips the Start hooks but is still reset, and its attack is
			// still resolved, below.
			if (!cancelled)
			{
				// If we've skipped ahead to stage 3 for some reason,
				// start the wind up and attack animations anyway,
				// otherwise stuff will look weird
				if (!this.windUpStarted)
				{
					this.StartWindUp();
					this.windUpStarted = true;
				}

				if (!this.attackStarted)
				{
					this.StartAttack();
					this.attackStarted = true;
				}

				if (!this.recoverStarted)
				{
					this.StartRecover();
					this.recoverStarted = true;
				}
			}

			base.Finish();

			// The display position is reset to Position offset by half a unit on both axes, so (4,
			// 7) becomes (4.5, 7.5), with height 0.
			this.Parent.DisplayPosition = new Vector2(this.Parent.Position.X + 0.5f, this.Parent.Position.Y + 0.5f);
			this.Parent.Height = 0;

			if (!resolveCalled)
				this.attack.Resolve();
		}

		public BaseAttack Attack
		{
			get { return this.attack; }
		}

		public Vector2 Vector
		{
			get
			{
				// Target position minus source position: a target at (5, 3) and a source at (2, 3)
				// give (3, 0).
				return new Vector2(this.attack.Target.Position.X - this.attack.Source.Position.X, this.attack.Target.Position.Y - this.attack.Source.Position.Y);
			}
		}

		private AttackStage Stage
		{
			get
			{
				if (this.time < this.WindUpTime)
					return AttackStage.WindUp;
				else if (this.time < this.WindUpTime + this.AttackTime)
					return AttackStage.Attack;
				else
					return AttackStage.Recover;
			}
		}

		public TimeSpan WindUpTime { get; set; }

		public TimeSpan AttackTime { get; set; }

		public TimeSpan RecoverTime { get; set; }

		/// <summary>
		/// Duration is the sum of the three stage times, so changing them, as FastWindUp does,
		/// changes the total length.
		/// </summary>
		public override TimeSpan Duration { get { return this.WindUpTime + this.AttackTime + this.RecoverTime; } }

		public IWeaponEmitter WeaponTrail { get; set; }
	}

	public class MeleeAnimation : AttackAnimation
	{
		public const double WindUpSeconds = 0.225;
		public const double AttackSeconds = 0.2;
		public const double RecoverSeconds = 0.09;

		private Vector2 attackPos;
		protected Vector2 from, to;
		private EasingFormula windUpEase;
		private Hop hop;
		private IAttackable target;
		protected float attackDirSubtract;
		private bool fastWindUp;

		public Vector2? EndPos { get; set; }
		
		public MeleeAnimation(BaseAttack attack)
            : base(attack, TimeSpan.FromSeconds(WindUpSeconds), TimeSpan.FromSeconds(AttackSeconds), TimeSpan.FromSeconds(RecoverSeconds))
		{
			this.target = attack.Target;
			this.attackPos = attack.Target.DisplayPosition;
			this.windUpEase = new ExponentialEase(5, EaseMode.Out);
		}

		public override void Start()
		{
			base.Start();

			if (target != null)
				this.attackPos = target.DisplayPosition;
		}

		protected override void StartWindUp()
		{
			// Steps back from the target by 0.4 units, so for a Vector of (3, 0) the wind-up point
			// is 0.4 to the left. A zero vector is not normalised, since that would divide by
			// zero. With FastWindUp there is no step back at all.
			var normalVec = -this.Vector;
			if (normalVec != Vector2.Zero)
				normalVec.Normalize();
			var mult = 0.4f;
			if (fastWindUp)
				mult /= 2f;
			normalVec *= mult;
			this.from = this.Parent.DisplayPosition;
			this.to = fastWindUp ? from : this.from + normalVec;
		}

		protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
		{
			var amount = Calc.Clamp(time.Divide(this.WindUpTime), 0, 1);
			this.Parent.DisplayPosition = Vector2.Lerp(this.from, this.to, (float)this.windUpEase.EaseF(amount));
		}

		protected override void StartAttack()
		{
			this.from = this.to;
			var dir = this.attackPos - this.from;
			// attackDirSubtract shortens the lunge by that fraction, so 0.25 stops three quarters
			// of the way to the target; a fast wind-up then covers 80 percent of the result.
			dir -= this.attackDirSubtract * dir;
			this.to = this.from + (fastWindUp ? dir * 0.8f : dir);
			this.hop = new Hop(fastWindUp ? 21.44f : 32, this.AttackTime);
		}

		protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
		{
			hop.Update(elapsed);
			this.Parent.Height = (int)Calc.Round(hop.Height);
			this.Parent.DisplayPosition = Vector2.Lerp(this.from, this.to, (float)time.Divide(this.AttackTime));
		}

		protected override void StartRecover()
		{
			base.StartRecover();

			this.from = this.to;
			// The entity returns to EndPos if it is set, otherwise to its start position. The hop
			// shrinks to the attack hop's height divided by 3.5, about 9.1 for a 32 hop, or is
			// flat if there was no attack hop.
			this.to = this.EndPos.HasValue ? this.EndPos.Value : this.startPos;
			if (this.hop != null)
				this.hop = new Hop(this.hop.MaxHeight / 3.5, this.RecoverTime);
			else
				this.hop = new Hop(0, this.RecoverTime);
		}

		public override void Finish()
		{
			// base.Finish resets the position first; EndPos then overrides it, and the entity
			// turns to face the attack position.
			base.Finish();

			if (this.EndPos != null)
			{
				this.Parent.DisplayPosition = this.EndPos.Value;
				this.Parent.Direction = Entity.GetDirection(this.Parent.DisplayPosition, this.attackPos);
			}
		}

		protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
		{
			hop.Update(elapsed);
			this.Parent.Height = (int)Calc.Round(hop.Height);
			this.Parent.DisplayPosition = Vector2.Lerp(this.from, this.to, (float)time.Divide(this.RecoverTime));
		}

		public bool FastWindUp
		{
			get { return fastWindUp; }
			set
			{
				fastWindUp = value;
				// Fast mode drops the wind-up and shortens the attack to 0.15 s, so Duration falls
				// from 0.515 s to 0.24 s.
				this.WindUpTime = fastWindUp ? TimeSpan.Zero : TimeSpan.FromSeconds(MeleeAnimation.WindUpSeconds);
				this.AttackTime = fastWindUp ? TimeSpan.FromSeconds(0.15f) : TimeSpan.FromSeconds(MeleeAnimation.AttackSeconds);
			}
		}
	}

	public class FlameStrikeAnimation : MeleeAnimation
	{
		public bool SetOnFire;

		public FlameStrikeAnimation(BaseAttack attack)
            : base(attack)
		{
		}

		protected override void StartAttack()
		{
			base.StartAttack();

			Sound sound = Resources.GetSound("sound_ignite");
			if (sound != null)
				sound.Play();
		}

		protected override void StartRecover()
		{
			base.StartRecover();

			// The burning sound plays on recovery only when SetOnFire is set.
			if (SetOnFire)
			{
                Sound sound = Resources.GetSound("sound_burning");
                if (sound != null)
                    sound.Play();
			}
		}
	}
}
