/*
 * Gray smoke emitter whose particles rise faster as Size grows. Start registers it with the
 * particle system, and the interface Position forwards to the base Position.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
	public class FireballSmokeEmitter : SmokeEmitter, IEmitter
	{
		public FireballSmokeEmitter () : base (Engine.ParticleSystem, Vector3D.Zero, Resources.GetTexture ("particle_smoke"))
		{
			Color = Color.Gray * 0.85f;
			Size = 1.5f;
			EmitInterval = TimeSpan.FromSeconds (0.1);
			IsAttackEmitter = true;
		}

		public override Particle EmitParticle ()
		{
			Particle particle = base.EmitParticle ();
			// The vertical velocity is multiplied by twice Size; with the default 1.5 it is
			// tripled.
			particle.Velocity.Y *= Size * 2;

			return particle;
		}

		public void Start ()
		{
			Engine.ParticleSystem.AddScaled (this);
		}

		public bool AlwaysVisible {
			get;
			set;
		}

		public bool IsAttackEmitter {
			get;
			set;
		}

		Vector3D IEmitter.Position {
			get { return Position; }
			set { Position = value; }
		}
	}
}
