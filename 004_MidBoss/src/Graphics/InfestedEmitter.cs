/*
 * Spawns short animated sprites that stick to an entity. Each live particle keeps its own copy of
 * the animated texture and its offset from the emitter in its Tag. Each update places it at the
 * emitter's current position plus that offset, so it follows the entity, and kills it once its
 * animation has played through. Rendering draws that copy's current frame.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Graphics
{
	public class InfestedEmitter : RandomEmitter
	{
		private class InfestedParticleInfo
		{
			public TimeSpan Time;
			public AnimatedTexture Frames;
			public Vector3D Offset;
			public bool Flipped;
		}

		public InfestedEmitter(IEntity target, SourceTexture texture = null, BlendState blend = null)
			: base(target, texture ?? Resources.GetTexture("particle_worms"), blend ?? BlendState.AlphaBlend)
		{
			this.Padding = new Vector2(-6, -4);
			this.Rotate = false;
			// The emitter fires two and a half times per animation length, so a 1-second animation
			// gives a 0.4-second interval.
			this.EmitInterval = ((AnimatedTexture)Texture).Duration.Divide(2.5);
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			var tag = (InfestedParticleInfo)particle.Tag;
			batch.Draw(tag.Frames.Frame, new Vector2(transformed.X, transformed.Y), null, particle.Color, particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size, tag.Flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, transformed.Z);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			if (particle.Dead)
				return;

			var tag = (InfestedParticleInfo)particle.Tag;
			tag.Time += elapsed;
			particle.Position = Position + tag.Offset;
			if (tag.Time > tag.Frames.Duration)
				particle.Dead = true;
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			// Only about a quarter of emitted particles survive, and none survive in queasy-safe
			// mode; the rest are made transparent.
			particle.Dead = Random.NextDouble() > 0.25 || Engine.QueasySafeMode;
			if (!particle.Dead)
			{
				// The texture is cloned and reset so that each particle plays its animation from
				// the first frame, apart from the others.
				var frames = ((AnimatedTexture)Texture).Clone();
				frames.Reset();
				particle.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
				particle.Tag = new InfestedParticleInfo { Time = TimeSpan.Zero, Frames = frames, Offset = particle.Position - this.Position, Flipped = Random.NextDouble() < 0.5 };
				particle.Color = this.Color * this.Alpha;
				// The size varies between 1 and 1.5 times the emitter's size.
				particle.Size = this.Size * (1 + (float)Random.NextDouble() * 0.5f);
			}
			else
				particle.Color = Color.Transparent;
			return particle;
		}
	}
}
