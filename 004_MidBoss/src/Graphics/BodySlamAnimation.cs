/*
 * Runs a body-slam attack as three timed phases: a short back-step, a leap onto the target, and a
 * recovery hop back to the start. During the leap the attacker rises, pauses at the top, then
 * drops. The constructor captures the target, and Start refreshes its position. Each Start* method
 * sets the from/to endpoints that the matching Animate* method interpolates between, so the phases
 * must run in order. On landing, StartRecover plays the impact sound, spawns dust, shakes the
 * camera and, if the attack hit, adds hit sparks.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using Resources = MidBoss.Resources;

namespace MidBoss.Graphics
{
	public class BodySlamAnimation : AttackAnimation
	{
		/// <summary>
		/// The attack phase is split into a rise of WindUpSeconds, a pause of DropPauseSeconds and
		/// a fall of DropSeconds: 0.25 + 0.15 + 0.15 = 0.55, which equals AttackSeconds.
		/// </summary>
		public const double WindUpSeconds = 0.25;
		public const double AttackSeconds = 0.55;
		public const double DropSeconds = 0.15; 
		public const double DropPauseSeconds = 0.15; 
		public const double RecoverSeconds = 0.1;

		private Vector2 attackPos;
		private Vector2 from;
		private Vector2 to;
		private EasingFormula windUpEase;
		private EasingFormula jumpEase;
		private EasingFormula dropEase;
		private EasingFormula rotEase;

		private Hop hop;
		private IAttackable target;

		public BodySlamAnimation(BaseAttack attack) : base(attack, TimeSpan.FromSeconds(WindUpSeconds), TimeSpan.FromSeconds(AttackSeconds), TimeSpan.FromSeconds(RecoverSeconds))
		{
			target = attack.Target;
			attackPos = attack.Target.DisplayPosition;
			windUpEase = new ExponentialEase(5, EaseMode.Out);
			jumpEase = new ExponentialEase(4, EaseMode.Out);
			dropEase = new QuadraticEase(EaseMode.InOut);
			rotEase = new SineEase(EaseMode.Out);
		}

		public override void Start()
		{
			base.Start();
			if (target != null)
				attackPos = target.DisplayPosition;
		}

		protected override void StartWindUp()
		{
			// Steps 0.4 units against the attack vector; normalizing is skipped for a zero vector
			// to avoid dividing by zero.
			var dir = -Vector;

			if (dir != Vector2.Zero) dir.Normalize();

			dir *= 0.4f;

			from = Parent.DisplayPosition;
			to = from + dir;
		}

		protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
		{
			var lerp = Calc.Clamp(time.Divide(WindUpTime), 0, 1);

			Parent.DisplayPosition = Vector2.Lerp(from, to, (float)windUpEase.EaseF(lerp));
		}
		
		protected override void StartAttack()
		{
			// The leap starts where the back-step ended.
			from = to;
			
			// This is the number of pixels the sprite is taller than one tile. For example, a 48
			// px portrait with 16 px tiles gives 32, so the landing point overshoots the target by
			// (32/16)/2 = 1 unit.
			int maxSize = Calc.Max(0, Parent.Sprite != null ? (Parent.Sprite.Portrait.Height - Engine.TileHeight) : 0);
			
			var dir = attackPos - from;

			if (dir != Vector2.Zero) dir.Normalize();

			to = attackPos + dir * ((maxSize / (float)Engine.TileHeight) / 2);
			
			float pitch = 0;
			Sound sound;
			var mobile = Parent as IMobile;
			
			if (mobile != null)
			{
				// Smaller bodies get a higher jump pitch; Medium and unlisted sizes keep pitch 0.
				switch (mobile.Size)
				{
					case EntitySize.Tiny: pitch = 0.66f; break;
					case EntitySize.Small: pitch = 0.33f; break;
						
					case EntitySize.Large: pitch = -0.33f; break;
					case EntitySize.Huge: pitch = -0.66f; break;
				}

				// Flyers without wings play no sound, because sound stays null.
				if (mobile.Flies)
					sound = mobile.Winged ? Resources.GetSound("sound_wing_beats") : null;

				else
					sound = Resources.GetSound("sound_jump");
			}
			else
				sound = Resources.GetSound("sound_jump");

			if (sound != null)
				sound.Play(1f, 0f, pitch);
		}

		protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
		{
			var windUpTime = TimeSpan.FromSeconds(WindUpSeconds);
			var dropPauseTime = TimeSpan.FromSeconds(DropPauseSeconds);
			
			// The rise reuses the wind-up length (0.25 s), not WindUpTime. Over it the attacker
			// moves fully to the target, climbs to height 70 and tilts to 90% of its death
			// rotation, or π/2 if it is not mobile.
			if (time <= windUpTime)
			{
				float lerp = Calc.Clamp((float)time.Divide(windUpTime), 0, 1);

				Parent.DisplayPosition = Vector2.Lerp(from, to, lerp);

				Parent.Height = Calc.Floor(Calc.Lerp(0, 70, jumpEase.EaseF(lerp)));

				var mobile = Parent as IMobile;

				var rotation = (mobile != null ? mobile.DeathRotation : (float)Math.PI / 2f) * .9f;

				Parent.Rotation = Calc.Lerp(0, rotation, rotEase.EaseF(lerp));
			}
			else if ((time - windUpTime) > dropPauseTime)
			{
				var dropTime = time - windUpTime - dropPauseTime;
				
				float lerp = Calc.Clamp((float)dropTime.Divide(TimeSpan.FromSeconds(DropSeconds)), 0, 1);

				Parent.DisplayPosition = to;

				// The fall from 70 to 0 is eased in and out over DropSeconds.
				Parent.Height = Calc.Floor(Calc.Lerp(70, 0, dropEase.EaseF(lerp)));
			}
		}

		protected override void StartRecover()
		{
			base.StartRecover();

			from = to;
			// The recovery goes from the landing point back to startPos.
			to = startPos;

			// The return hop lasts exactly the recovery phase.
			hop = new Hop(9.1, RecoverTime);
			
			var sound = Resources.GetSound("sound_bodyslam");

			if (sound != null)
			{
				float pitch = 0;
				var mobile = Parent as IMobile;

				if (mobile != null)
				{
					// The impact pitch steps are half those of the jump sound.
					switch (mobile.Size)
					{
						case EntitySize.Tiny:
							pitch = .5f;
							break;
						case EntitySize.Small:
							pitch = .25f;
							break;

						case EntitySize.Large:
							pitch = -.25f;
							break;
						case EntitySize.Huge:
							pitch = -.5f;
							break;
					}
				}
				
				sound.Play(1f, 0f, pitch);
			}
					
			// Dust rises at the target's ground position (2D Y becomes world Z), not at the
			// overshoot landing point.
			var emitter = new ImpactEmitter(new Vector3D(attackPos.X, 0, attackPos.Y), null, 40);
			emitter.IsAttackEmitter = false;
			emitter.Start();

			Engine.Renderer.Camera.Shake(1f);
			
			// Hit sparks appear only for an uncancelled attack that landed. They are placed a
			// quarter of the target's height above its world position.
			if (Attack != null && !cancelled && Attack.WasHit)
			{
				var weaponEmitter = new StabWeaponEmitter(Renderer.EntityToWorld(target) + new Vector3D(0, Renderer.EntityWorldHeight((IEntity)target) * .25f, 0), Vector3.Zero);
				weaponEmitter.CriticalHit = Attack.CriticalHit;

				foreach (var useEmitter in weaponEmitter.CreateHitSparkEmitters())
					useEmitter.Start();
			}
		}

		protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
		{
			// Clears the tilt left over from the leap.
			Parent.Rotation = 0;

			hop.Update(elapsed);

			Parent.Height = Calc.Round(hop.Height);

			// Returns linearly over RecoverTime while the hop supplies the height.
			Parent.DisplayPosition = Vector2.Lerp(from, to, (float)time.Divide(RecoverTime));
		}
	}
}
