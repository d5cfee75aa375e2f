/*
 * Fires a one-shot burst of randomly coloured balls from an entity's world position, which fly up,
 * fall under gravity, land, slide and fade out. Start registers the emitter with the engine's
 * particle system and emits BallCount particles at once. Each particle's starting colour is kept
 * in its Tag so later frames can fade from it. UpdateParticle uses Energy as the phase switch:
 * values of 1 or more mean airborne, and values below 1 mean the ball has landed and is fading.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class BallEmitter : Emitter, IEmitter
	{
		/// <summary>
		/// Scales every launch velocity component, giving X/Z speeds in [-1.25, 1.25) and Y speeds
		/// in [5, 10).
		/// </summary>
		private const float multiplier = 10f;

		private EasingFormula opacityEase;
		private bool isAttack;
		/// <summary>
		/// Read only by Start, so it must be set before Start is called.
		/// </summary>
		private int ballCount = 20;

		public BallEmitter(IEntity entity, SourceTexture texture = null)  :
			base(Engine.ParticleSystem, (Vector3D)Vector3.Zero, texture ?? Resources.GetTexture("particle_yarnball"), BlendState.AlphaBlend)
		{
			Position = Renderer.EntityToWorld(entity);
			// A one-tick emit window with a one-second interval means nearly all particles come
			// from the loop in Start.
			EmitDuration = TimeSpan.FromTicks(1);
			EmitInterval = TimeSpan.FromSeconds(1);
			opacityEase = new ExponentialEase(5, EaseMode.Out);
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);

			for (int i = 0; i < ballCount; i++)
				EmitParticle();
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();

			// Random initial spin in [0, 2π).
			particle.Rotation = (float)Random.NextDouble() * (float)(Math.PI * 2);

			particle.Velocity = new Vector3(
				((float)Random.NextDouble() - .5f) * .5f / 2f,
				.5f + ((float)Random.NextDouble() * .5f),
				((float)Random.NextDouble() - .5f) * .5f / 2f) * multiplier;

			// Offsets the spawn point up to half a unit sideways and 1 to 1.5 units up, so balls
			// start above the entity.
			particle.Position += new Vector3D(
				(float)Random.NextDouble() - .5f,
				Random.NextDouble() * .5f + 1,
				(float)Random.NextDouble() - .5f);

			// The unfaded colour is also stored in Tag so UpdateParticle can rescale the original
			// colour each frame.
			particle.Tag = particle.Color = new Color(Random.Next(256), Random.Next(256), Random.Next(256));
			
			// Makes the previous and current positions agree after the spawn offset above.
			particle.LastPosition = particle.Position;
			return particle;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Reduces the horizontal direction to a spin sign of +1 or -1, so each ball rolls one
			// way.
			float angle = VectorMath.AngleBetween(
				new Vector2(1, 1),
				new Vector2(particle.Velocity.X, particle.Velocity.Z)) > 0f ? 1f : -1f;

			if (particle.Position.Y < 0)
			{
				// Clamping below 1 means that after the first ground contact, later frames take
				// the fading branch instead of the gravity branch.
				particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds, 0f, .999999f);

				particle.Position.Y = 0;
				particle.Velocity.Y = 0;
				// Landing keeps only a quarter of the horizontal speed.
				particle.Velocity *= .25f;
			}
			else
			{
				if (particle.Energy < 1)
				{
					particle.Energy = particle.Energy - (float)elapsed.TotalSeconds;

					// Friction: for example, with 0.1 s elapsed the speed keeps 90%, and with a
					// frame of 1 s or more it drops to zero.
					particle.Velocity *= Math.Max(0, 1 - (float)elapsed.TotalSeconds);

					// The ground tile is taken by truncating world X and Z to integers.
					Point tile = new Point((int)particle.Position.X, (int)particle.Position.Z);

					if (Engine.Renderer.TileKillsParticle(tile))
						particle.Energy = 0;
				}
				else
					particle.Velocity.Y -= 30 * (float)elapsed.TotalSeconds;
			}

			// Spin rate is 8 rad/s scaled by Energy squared, so rolling slows sharply as the ball
			// fades.
			particle.Rotation += (float)elapsed.TotalSeconds * 8 * (float)Math.Pow(particle.Energy, 2) * angle;
			particle.Color = (Color)particle.Tag * opacityEase.EaseF(particle.Energy);

			if (particle.Energy <= 0)
				particle.Dead = true;
		}

		public int BallCount
		{
			get { return ballCount; }
			set { ballCount = value; }
		}

		public bool AlwaysVisible { get; set; }

		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}

		/// <summary>
		/// Explicit interface member that forwards to the base emitter's position.
		/// </summary>
		Vector3D IEmitter.Position
		{
			get { return base.Position; }
			set { base.Position = value; }
		}
	}
}
