/*
 * Produces a short burst of spinning stars that fly out from a hit point, biased toward a given
 * direction, and fade as they slow down. Start registers the emitter with the engine particle
 * system and emits all StarCount stars at once. Each star keeps its launch velocity in Tag, and
 * UpdateParticle scales that velocity by the star's remaining energy every frame. Update caches
 * the emitter's screen position so RenderParticle2D can give every star the same depth.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
	public class HitSmashEmitter : Emitter, IEmitter
	{
		EasingFormula opacityEase = new SineEase(EaseMode.None);
		Vector3 center;
		bool isAttack;

		public int StarCount { get; set; }

		public Vector3 Direction { get; set; }

		/// <summary>
		/// Centres the burst at half the target's world height.
		/// </summary>
		public HitSmashEmitter(IEntity target, Vector3 dir, bool crit)
			: this(Renderer.EntityToWorld(target) + new Vector3D(
				0,
				Renderer.EntityWorldHeight(target) * 0.5,
				0), dir, crit)
		{ }

		/// <summary>
		/// A critical hit gives 9 stars and a normal hit gives 5.
		/// </summary>
		public HitSmashEmitter(Vector3D position, Vector3 dir, bool crit)
			: this(position, dir, crit ? 9 : 5)
		{ }

		public HitSmashEmitter(Vector3D position, Vector3 dir, int count)
			: base(Engine.ParticleSystem,
				position,
				Resources.GetTexture("particle_smashstar"),
				BlendState.Additive)
		{
			this.StarCount = count;
			this.Direction = dir;
		}

		public override void Update(TimeSpan elapsed)
		{
			// Uses the same 0.11 offset that EmitParticle adds to each star, so the cached depth
			// matches the stars' origin.
			center = Engine.Renderer.WorldToScreen(Position + new Vector3D(0.11f, 0, 0.11f));
			base.Update(elapsed);
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			transformed.Z = center.Z;
			base.RenderParticle2D(batch, particle, transformed);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Energy is clamped to 0..1 and drains 3 per second. At 60 fps it falls about 0.05 per
			// frame, so a full star dies in about 20 frames.
			particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds * 3, 0, 1);
			particle.Velocity = particle.Energy * (Vector3)particle.Tag;
			particle.Color = Color * opacityEase.EaseF(particle.Energy);
			particle.Rotation = Calc.Wrap(particle.Rotation + (float)elapsed.TotalSeconds * 10 * particle.Energy, MathHelper.TwoPi);

			if (particle.Energy <= 0)
				particle.Dead = true;
		}

		public override Particle EmitParticle()
		{
			Particle particle = base.EmitParticle();
			particle.Rotation = Random.Next() * MathHelper.TwoPi;
			particle.Position += new Vector3D(0.11f, 0, 0.11f);
			// Retrying until the jittered direction is non-zero keeps Normalize below from acting
			// on a zero vector.
			while (particle.Velocity == Vector3.Zero)
			{
				particle.Velocity = Direction;
				particle.Velocity += RandomVector.Vector3(Random) * 1.35f;
			}

			particle.Velocity.Normalize();
			// Speed is spread evenly between 3 and 6.
			particle.Velocity *= 3f + (float)Random.NextDouble() * 3;
			particle.Tag = particle.Velocity;

			// Star size ranges from 0.33 to 0.83 times the emitter's Size.
			particle.Size = (0.33f + (float)Random.NextDouble() * 0.50f) * Size;
			return particle;
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);

			for (int i = 0; i < StarCount; i++)
				EmitParticle();
		}

		public bool AlwaysVisible { get; set; }

		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}

		Vector3D IEmitter.Position
		{
			get { return base.Position; }
			set { base.Position = value; }
		}
	}
}
