/*
 * Particle emitter for a shock effect on an entity. Each particle dies once its TimeSpan tag
 * passes Duration. It flickers between cyan and black, and it is drawn shifted against the
 * entity's shake offset. The particle size is fixed at 1.
 */
using System;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class ShockEmitter : ProjectionEmitter
	{
		public IEntity Entity { get; set; }

		public ShockEmitter(IEntity entity, TimeSpan duration)
			: base(entity, duration)
		{
			this.Entity = entity;
			Size = 1;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);

			// The tag holds the particle's elapsed TimeSpan, so the emitter's Duration also caps
			// each particle's lifetime.
			if ((TimeSpan)particle.Tag > Duration)
				particle.Dead = true;
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			TimeSpan time = (TimeSpan)particle.Tag;
			// Sin(t·50) changes sign every π/50 ≈ 0.063 s, so the colour flips about sixteen times
			// per second.
			var color = Math.Sin(time.TotalSeconds * 50) >= 0 ? Color.Cyan : Color.Black;
			if (Entity.Palettized)
				color = Engine.Palette.GetPaletteColor(color, color, color, 1);

			// Shifts the particle opposite to three quarters of the entity's shake offset.
			transformed.X -= Entity.ShakeOffset.X * 0.75f;
			transformed.Y -= Entity.ShakeOffset.Y * 0.75f;
			base.RenderParticle2D(batch, particle, transformed, color);
		}

		Particle particle;
		public override Particle EmitParticle()
		{
			particle = base.EmitParticle();
			return particle;
		}
	}
}
