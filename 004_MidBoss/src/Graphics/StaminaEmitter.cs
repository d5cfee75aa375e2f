/*
 * Emits stamina particles that accelerate along the emitter direction, are never rotated and vary
 * in size. Emission lasts the given duration with an emit interval of 0.033 s. By default the
 * emitter adds itself to the engine's scaled particle system when built.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class StaminaEmitter : DirectionalEmitter, IEmitter
	{
		public StaminaEmitter(TimeSpan duration, SourceTexture texture = null, bool start = true) : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_stamina"), BlendState.AlphaBlend, Vector3.Up, 6, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.066), TimeSpan.FromSeconds(0.066), .5f, 0.2f)
		{
			EmitDuration = duration;
			EmitInterval = TimeSpan.FromSeconds(.033);
			if (start)
				Start();
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);
			// Adds speed along the direction every frame, so particles speed up as they rise.
			particle.Velocity += (float)elapsed.TotalSeconds * Direction * Speed;
		}

		public override Particle EmitParticle()
		{
			Particle particle = base.EmitParticle();
			// The factor lies in [0.33, 0.99), so a particle keeps between a third and nearly all
			// of its base size.
			float scale = (float)ParticleSystem.Random.NextDouble() * .66f + .33f;
			particle.Size *= scale;
			// Clears whatever rotation the base emitter assigned.
			particle.Rotation = 0f;
			return particle;
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
		}

		#region IEmitter implementation

		Galsavel.Framework.Xna.Vector3D IEmitter.Position
		{
			get { return Position; }
			set { Position = value; }
		}

		public bool AlwaysVisible { get; set; }

		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}

		#endregion

		private bool isAttack = true;
	}
}
