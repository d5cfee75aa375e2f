/*
 * Draws small additive-blended embers that sway sideways and drift vertically, each with its own
 * opacity. EmitParticle puts a private state object in each particle's Tag, UpdateParticle
 * advances that state's clock and recomputes an offset from it, and RenderParticle2D adds the
 * offset to the projected position before drawing.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class EmberEmitter : RandomEmitter
	{
		public EmberEmitter(IEntity entity)
			: base(entity, Resources.GetTexture("particle_fireball_core"), BlendState.Additive)
		{
			this.SizeRandomMin = 0.05f;
			this.SizeRandomMax = 0.12f;
			this.EnergySpeed = 0.225f;
			this.EmitInterval = TimeSpan.FromSeconds(0.15);
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			transformed.X += ((ParticleInfo)particle.Tag).Offset.X;
			// Y is subtracted, so a growing offset moves the sprite toward smaller screen Y.
			transformed.Y -= ((ParticleInfo)particle.Tag).Offset.Y;
			batch.Draw(base.Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * ((ParticleInfo)particle.Tag).Alpha, particle.Rotation, new Vector2(base.Texture.Width / 2f, base.Texture.Height / 2f), particle.Size, SpriteEffects.None, transformed.Z);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);

			var tag = (ParticleInfo)particle.Tag;
			tag.Time += elapsed;
			// Sway of ±3 pixels with a period of 2π/3, about 2.1 s.
			var offsetX = Math.Sin(tag.Time.TotalSeconds * 3) * 3;
			// Starts at -8 and gains 11 per second, so it is 3 after one second.
			var offsetY = -8 + tag.Time.TotalSeconds * 11;
			tag.Offset = new Vector2((float)offsetX, (float)offsetY);
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			// Alpha falls in 0.3 up to just under 1.0.
			particle.Tag = new ParticleInfo { Time = TimeSpan.Zero, Offset = Vector2.Zero, Alpha = (float)Random.NextDouble() * 0.7f + 0.3f };
			return particle;
		}

		private class ParticleInfo
		{
			public TimeSpan Time;
			public Vector2 Offset;
			public float Alpha;
		}
	}
}
