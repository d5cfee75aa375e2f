/*
 * Emits flickering fire particles on an entity. Each emit call makes one main flame plus four
 * smaller side flames. Flames shrink and fade with Energy, and the per-particle Tag holds a size
 * scale. Each particle is drawn by the base renderer and then drawn again here.
 */
using System;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class BurningEmitter : RandomEmitter
	{
		public BurningEmitter(IEntity entity) : base(entity, Resources.GetTexture("particle_fire"), BlendState.Additive)
		{
			EmitInterval = TimeSpan.FromSeconds(0.125);
			Size = 0.5f;
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			base.RenderParticle2D(batch, particle, transformed);

			// Second draw centred on the texture midpoint, using the negated rotation and the
			// particle's current size.
			batch.Draw(
				Texture,
				new Vector2(transformed.X, transformed.Y),
				null,
				particle.Color,
				-particle.Rotation,
				new Vector2(Texture.Width / 2f, Texture.Height / 2f),
				particle.Size,
				SpriteEffects.None,
				transformed.Z
			);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);
			particle.Color = Color * particle.Energy;
			// Tag is a size factor: the main flame uses 1 and side flames use 0.33 to 1, so side
			// flames are always smaller at equal energy.
			particle.Size = Size * particle.Energy * (float)particle.Tag;
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();

			// The main flame rises at 0.25 to 1.25 units/s.
			particle.Velocity.Y = (float)Random.NextDouble() + .25f;
			particle.Tag = 1f;

			// Each call adds four side particles through base.EmitParticle, but only the main one
			// is returned.
			for (int i = 0; i < 4; i++)
			{
				var side = base.EmitParticle();
				// Side flames are jittered by a random vector scaled to 0.15, and rise slightly
				// faster (0.5 to 1.5).
				side.Position = particle.Position + (Vector3D)(RandomVector.Vector3Bugged(Random) * .15f);
				side.Velocity.Y = (float)Random.NextDouble() + .5f;
				side.Tag = (float)Random.NextDouble() * .67f + .33f;
			}

			return particle;
		}
	}
}
