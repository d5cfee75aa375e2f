/*
 * Emits a single ghost image of an entity's portrait at the entity's world position. The image
 * scales from 1 up to Size (2.5 by default) and fades out over the given duration. Each particle's
 * Tag holds its elapsed TimeSpan, which is set to zero on emission and advanced in UpdateParticle;
 * the fade, the scale and the death check all read it. Start must be called to register the
 * emitter and emit the particle. Palettized entities are drawn through a separate shared
 * SpriteBatch that uses the renderer's palettized technique.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using System;

namespace MidBoss.Graphics
{
	public class ProjectionEmitter: Emitter, IEmitter
	{
		private IEntity entity;
		private TimeSpan duration;
		protected EasingFormula ease;
		/// <summary>
		/// Shared by all instances, and recreated when the graphics device changes.
		/// </summary>
		private static SpriteBatch _batch;

		bool isAttack = true;

		public ProjectionEmitter(IEntity entity, TimeSpan particleDuration):
		base(
			Engine.ParticleSystem,
			Renderer.EntityToWorld(entity),
			entity.Sprite.Portrait,
			BlendState.AlphaBlend)
		{
			this.entity = entity;
			this.duration = particleDuration;
			this.ease = new ExponentialEase(5);
			Size = 2.5f;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			var elaps = (TimeSpan)particle.Tag;
			elaps += elapsed;
			particle.Tag = elaps;

			var value = (float)Calc.Clamp(((TimeSpan)particle.Tag).Divide(duration), 0.0, 1.0);
			// Opacity is 1 minus the eased progress, scaled by 0.6.
			var color = (1.0f - ease.EaseF(value)) * 0.6f;
			particle.Color = Color.White * color;

			if(elaps >= duration)
			{
				particle.Dead = true;
			}
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			// Palettized entities keep their RGB and have only alpha scaled. Other entities have
			// every channel multiplied by alpha.
			var alpha = (particle.Color.A / 255.0f);
			Color color;
			if(entity.Palettized)
			{
				color = entity.Color;
				color.A = (byte)(color.A * alpha);
			}
			else
			{
				color = entity.Color * alpha;
			}
			RenderParticle2D(batch, particle, transformed, color);
		}
		protected virtual void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed, Color color)
		{
			var source = entity.Sprite.Portrait;
			var val = (float)Calc.Clamp(((TimeSpan)particle.Tag).Divide(duration), 0.0, 1.0);
			var scale = Galsavel.Framework.Calc.Lerp(1f, Size, ease.EaseF(val));
				
			// The origin is the horizontal middle, half a tile above the bottom edge. A 32x48
			// portrait with 16-unit tiles gives (16, 40).
			var center = new Vector2(source.Width / 2,
				source.Height - Engine.TileHeight / 2);
			var offset = Vector2.Zero;
			if(entity.Palettized)
			{
				// Swaps in the palettized technique for this draw only and restores the previous
				// one afterwards.
				var tech = Engine.Renderer.BasicEffect.CurrentTechnique;
				Engine.Renderer.BasicEffect.CurrentTechnique = Engine.Renderer.BasicEffect.Palettized;
				batch = GetBatch(batch);
				batch.Begin(SpriteSortMode.Deferred, null, null, null, null, Engine.Renderer.BasicEffect);

				batch.Draw(source,
			new Vector2(transformed.X, transformed.Y - 1) + offset,
			null,
			color,
			0f,
			center,
			scale,
			Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
			transformed.Z);

				batch.End();

				Engine.Renderer.BasicEffect.CurrentTechnique = tech;
			}
			else
			{
				batch.Draw(source,
			new Vector2(transformed.X, transformed.Y - 1) + offset,
			null,
			color,
			0f,
			center,
			scale,
			Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
			transformed.Z);
			}
		}

		SpriteBatch GetBatch(SpriteBatch batch)
		{
			if(_batch == null)
			{
				_batch = new SpriteBatch(batch.GraphicsDevice);
				return _batch;
			}
			else if(_batch.GraphicsDevice != batch.GraphicsDevice)
			{
				// The old batch belongs to a different device, so it is disposed before a new one
				// is made.
				_batch.Dispose();
				_batch = new SpriteBatch(batch.GraphicsDevice);
				return _batch;
			}
			return _batch;
		}
		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			particle.Tag = TimeSpan.Zero;
			return particle;
		}

		public void Start()
		{
			// Attaches to the entity only when the emitter's Tag is unset. Registration and the
			// single emission happen every time.
			if(Tag == null)
			{
				entity.AttachEmitter(this);
			}

			Engine.ParticleSystem.AddScaled(this);

			EmitParticle();
		}

		public TimeSpan Duration { get { return duration; } set { duration = value; } }

		public virtual bool Mirrored { get { return entity.Sprite.Mirrored; } }


		public bool AlwaysVisible
		{
			get;
			set;
		}

		public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }
		Vector3D IEmitter.Position { get { return base.Position; } set { base.Position = value; } }
	}
}
