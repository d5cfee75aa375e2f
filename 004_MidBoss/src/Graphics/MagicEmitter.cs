/*
 * Emits magic particles that accelerate along the emitter direction, starting upward, spin as they
 * live and are drawn as centred, rotated sprites. Emission lasts the given duration with an emit
 * interval of 0.033 s. By default the emitter adds itself to the engine's scaled particle system
 * when it is built.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class MagicEmitter : DirectionalEmitter, IEmitter
	{
		private bool isAttack = true;

		public MagicEmitter(TimeSpan duration, SourceTexture texture = null, bool start = true) : base(Engine.ParticleSystem, Vector3.Zero, texture ?? Resources.GetTexture("particle_magic"), BlendState.AlphaBlend, Vector3.Up, 6, TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(0.066), TimeSpan.FromSeconds(0.066), .5f, 0.2f)
		{
			EmitDuration = duration;
			EmitInterval = TimeSpan.FromSeconds(.033);
			// With start = false nothing is registered until Start is called.
			if (start)
				Start();
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);
			// Spin rate is π/2 radians per second, a quarter turn each second.
			particle.Rotation += (float)elapsed.TotalSeconds / 2f * (float)Math.PI;
			particle.Velocity += (float)elapsed.TotalSeconds * Direction * Speed;
		}
		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			base.RenderParticle2D(batch, particle, transformed);
			// Draws the texture centred on the particle, turned against its Rotation and at 90% of
			// its size, at the transformed point, using Z as the layer depth.
			batch.Draw(
				texture: Texture,
				position: new Vector2(transformed.X, transformed.Y),
				sourceRectangle: null,
				color: particle.Color,
				rotation: -particle.Rotation,
				origin: new Vector2(Texture.Width / 2f, Texture.Height / 2f),
				scale: particle.Size * 0.9f,
				effects: SpriteEffects.None,
				layerDepth: transformed.Z
			);
		}

		public override Particle EmitParticle()
		{
			Particle particle = base.EmitParticle();
			// The random factor lies in [0.5, 1), so a particle's size is cut by at most half.
			particle.Size *= (float)ParticleSystem.Random.NextDouble() * .5f + .5f;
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
	}
}
