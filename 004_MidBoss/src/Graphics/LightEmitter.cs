/*
 * Keeps one flickering light particle at an entity's position plus an offset, using the light
 * texture and additive blend unless others are given. While the emitter is active, Update re-emits
 * whenever no particle is held; when it is inactive, Update drops the reference and UpdateParticle
 * kills the particle. The flicker drives the particle's size and a slight brightness change, and
 * FadeIn ramps the color up from zero.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class LightEmitter : Emitter, IEmitter
	{
		private TimeSpan randomTime;
		private Particle lightParticle;
		public bool FadeIn;
		private TimeSpan fadeInTime;
		private Vector3D offset;
		private bool isAttack;

		public LightEmitter (IEntity entity, Vector3D offset, SourceTexture lightTexture = null, BlendState blendState = null, Random random = null) : base (Engine.ParticleSystem, Renderer.EntityToWorld (entity), lightTexture ?? Resources.GetTexture ("particle_light"), blendState ?? BlendState.Additive)
		{
			this.offset = offset;
			Tag = entity;
			// A random offset of up to 10 s, drawn from the given Random or the entity's, keeps
			// lights from flickering in step.
			randomTime = TimeSpan.FromSeconds ((random ?? Entity.GetRandom (entity, false)).NextDouble () * 10);
			AlwaysVisible = true;
		}

		public override void Update (TimeSpan elapsed)
		{
			if (Active) {
				if (lightParticle == null) {
					EmitParticle ();
				}

				if (FadeIn) {
					fadeInTime += elapsed;
				}
			} else {
				// Dropping the reference makes the next active update emit a new particle.
				lightParticle = null;
			}

			base.Update (elapsed);
		}

		public static float Flicker (TimeSpan time)
		{
			return (Calc.WaveF (time, 40f) +
					Calc.WaveF (time, 31.415928f) +
					Calc.WaveF (time, MathHelper.TwoPi)) / 3f;
		}

		protected override void UpdateParticle (Particle particle, TimeSpan elapsed)
		{
			if (!Active) {
				particle.Dead = true;
			}

			// With FadeIn, full brightness is reached after 0.5 s; for example, at 0.25 s alpha is
			// 0.5.
			float alpha = FadeIn ? Calc.Clamp ((float)fadeInTime.TotalSeconds * 2, 0, 1) : 1;
			TimeSpan time = Timing.GameTime + randomTime;

			particle.Energy = Flicker (time);
			// A flicker energy of 0 gives size 0.9, and each unit of energy adds 0.2.
			particle.Size = particle.Energy * 0.2f + 0.9f;
			particle.Color = Color * (particle.Energy * 0.1f + 0.9f) * alpha;
		}

		public override Particle EmitParticle ()
		{
			lightParticle = base.EmitParticle ();
			// The offset is applied once at emission, and LastPosition is set to match so the
			// particle does not appear to move from its unoffset spot.
			lightParticle.Position += offset;
			lightParticle.LastPosition = lightParticle.Position;
			lightParticle.CanOverflow = false;
			return lightParticle;
		}

		public void Start ()
		{
			Engine.ParticleSystem.AddScaled (this);
			EmitParticle ();
		}

		public bool AlwaysVisible {
			get;
			set;
		}

		public bool IsAttackEmitter {
			get { return isAttack; }
			set { isAttack = value; }
		}

		Vector3D IEmitter.Position {
			get { return Position; }
			set { Position = value; }
		}
	}
}
