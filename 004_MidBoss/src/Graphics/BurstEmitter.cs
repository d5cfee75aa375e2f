/*
 * Throws out a one-shot puff of particles (smoke by default) around a point or entity. The
 * particles spread outward, slow down, spin and fade. Start registers the emitter with the
 * particle system and emits SpawnCount particles immediately. Distance sets how far each
 * particle's random velocity carries it.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class BurstEmitter : Emitter, IEmitter
	{
		/// <summary>
		/// Defaults to true.
		/// </summary>
		private bool isAttack = true;

		public float Distance
		{
			get; set;
		}

		public int SpawnCount
		{
			get; set;
		}

		public BurstEmitter(Vector3D position, int count = 40, SourceTexture texture = null, float distance = 1, BlendState blendState = null) :
			base(Engine.ParticleSystem, position, texture ?? Resources.GetTexture("particle_smoke"), blendState ?? BlendState.AlphaBlend)
		{
			Distance = distance;
			SpawnCount = count;
		}

		/// <summary>
		/// Convenience overload that places the burst at the entity's world position.
		/// </summary>
		public BurstEmitter(IEntity entity, int count = 40, SourceTexture texture = null, float distance = 1, BlendState blendState = null) :
			this(Renderer.EntityToWorld(entity), count, texture, distance, blendState)
		{
			
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Removes a fraction of velocity equal to elapsed seconds, capped at 1. A frame of 1 s
			// or longer stops the particle outright.
			particle.Velocity -= particle.Velocity * Calc.Clamp((float)elapsed.TotalSeconds, 0f, 1f);

			// Velocity is added to position whole on each update.
			particle.Position += (Vector3D)particle.Velocity;

			float amount = (float)elapsed.TotalSeconds * 3;

			// Energy falls 3 per second, and a single frame can never take more than 1.
			particle.Energy -= Calc.Clamp(amount, 0f, 1f);

			particle.Color = Color * particle.Energy;
			// One full spin per second.
			particle.Rotation += (float)(elapsed.TotalSeconds * Math.PI * 2);

			if (particle.Energy <= 0f)
				particle.Dead = true;
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();

			// Random direction scaled by a quarter of Distance.
			particle.Velocity = RandomVector.Vector3Bugged(Random) * Distance * 0.25f;

			// Each particle starts already displaced by one step of its velocity, so the burst
			// begins as a ring rather than a point.
			particle.Position += (Vector3D)particle.Velocity;

			particle.Rotation = (float)Random.NextDouble() * (float)Math.PI * 2f;

			return particle;
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);

			// SpawnCount is read here, so set it before Start.
			for (int i = 0; i < SpawnCount; i++)
				EmitParticle();
		}

		public bool AlwaysVisible
		{
			get; set;
		}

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
