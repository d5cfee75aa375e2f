/*
 * A one-shot burst of acid particles. Start registers the emitter and emits ExploCount particles
 * at once. Each particle is thrown up and out at a random speed and keeps its launch velocity in
 * Tag. UpdateParticle reads that velocity every frame to bend the particle into an arc while its
 * energy, size-scaled alpha and spin decay over about a third of a second.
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
	public class AcidExploEmitter : Emitter, IEmitter
	{
		public AcidExploEmitter(IEntity entity)
			: this(Renderer.EntityToWorld(entity))
		{
		}
		
		public int ExploCount { get; set; }
		public Vector3 Scale { get; set; }
		
		EasingFormula alphaEase = new SineEase();
		bool isAttack = true;
		
		public AcidExploEmitter(Vector3D pos)
			: base(Engine.ParticleSystem, pos, Resources.GetTexture("particle_vomit"),
			       BlendState.Additive)
		{
			ExploCount = 50;
			Scale = Vector3.One;
		}
		
		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Energy drops by 3 per second, so a particle that starts at 1 dies after about 0.33
			// s.
			particle.Energy = (particle.Energy - (float)elapsed.TotalSeconds * 3).Clamp(0, 1);
			Vector3 initSpeed = (Vector3)particle.Tag;
			// The vertical speed is scaled by Energy - 0.5. It starts at half the launch speed
			// going up, reaches zero at half energy, then turns downward, which gives the arc.
			initSpeed.Y *= particle.Energy - 0.5f;
			particle.Velocity = initSpeed;
			particle.Rotation = (particle.Rotation + (float)elapsed.TotalSeconds).Wrap(6.2831855f);
			particle.Color = Color * Alpha * alphaEase.EaseF(particle.Energy);
			if (particle.Energy <= 0)
				particle.Dead = true;
		}
		
		public override Particle EmitParticle()
		{
			Particle particle = base.EmitParticle();
			var speed = Galsavel.Framework.Xna.RandomVector.Vector3(Random);
			// A positive Y sends every particle upward. It is tripled so the burst is taller than
			// it is wide.
			speed.Y = Math.Abs(speed.Y) * 3;
			speed *= Scale;
			// The random factor is between 0.25 and 1.25, and times 4 it is between 1 and 5.
			particle.Velocity = ((float)Random.NextDouble() + 0.25f) * speed * 4;
			particle.Tag = particle.Velocity;
			particle.Energy = 1;
			particle.Size = (0.25f + (float)Random.NextDouble() * 0.75f) * Size;
			return particle;
		}
		
		/// <summary>
		/// All ExploCount particles are emitted in this loop. No interval emission follows.
		/// </summary>
		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
			for (int i = 0; i < ExploCount; i++)
			{
				EmitParticle();
			}
		}
		
		public bool AlwaysVisible { get; set; }
		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}
		
		Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }
	}
}
