/*
 * Starts a magic missile emitter from the parent toward the target, and ends once that emitter is
 * done or the animation is cancelled, since its base duration is zero. On Finish, if the animation
 * was not cancelled and the attack resolves, a stab emitter using the missile's last velocity is
 * started along with its hit-spark emitters.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class MagicMissileAnimation : Animation
	{
		private BaseAttack attack;
		private IEntity target;
		private MagicMissileEmitter emitter;
		private float arcRot;

		public MagicMissileAnimation (IEntity source, IEntity target, BaseAttack attack, float rotation) : base (AnimationType.Attack, source, TimeSpan.Zero)
		{
			this.target = target;
			this.attack = attack;
			this.arcRot = rotation;
		}

		public override void Start ()
		{
			base.Start ();
			emitter = new MagicMissileEmitter (Parent, target, arcRot);
			emitter.Start ();
		}

		public override void Finish ()
		{
			base.Finish ();

			// Short-circuiting means Resolve is only called when there is an attack and the
			// animation was not cancelled.
			if (attack != null && !cancelled && attack.Resolve ()) {
				StabWeaponEmitter stab = new StabWeaponEmitter (target, emitter.LastVelocity) {
					HitSparkType = HitSparkType.Bladed,
					CriticalHit = attack.CriticalHit
				};

				stab.Start ();

				foreach (IEmitter hitSpark in stab.CreateHitSparkEmitters ()) {
					hitSpark.Start ();
				}
			}
		}

		public override bool Ended {
			get {
				// The Started check comes first because the emitter is only created in Start.
				return Started && (emitter.Done || cancelled);
			}
		}
	}
}
