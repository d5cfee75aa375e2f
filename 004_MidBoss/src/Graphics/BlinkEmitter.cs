/*
 * Plays a blink effect on an entity. One particle taken from the entity's portrait is drawn twice,
 * and the two copies slide apart (or together when reversed) by up to half a tile while they fade
 * out (or in). Timing, death and emission come from ProjectionEmitter, and this class replaces
 * only the color and the draw positions.
 */
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using System;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class BlinkEmitter: ProjectionEmitter
	{
		public bool Reversed { get; set; }
		public IEntity Entity { get; set; }
		Particle particle;
		public Action OnFinish;

		public BlinkEmitter(IEntity entity, TimeSpan duration, bool reversed):
			base(entity, duration)
		{
			this.Entity = entity;
			this.Reversed = reversed;
			// A Size of 1 keeps the base scale lerp at 1, so the copies never grow.
			Size = 1f;


			// Hides the entity itself so only the projected copies show.
			Entity.Alpha = 0.0f;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);

			var val = (float)Calc.Clamp(((TimeSpan)particle.Tag)
				.Divide(this.Duration), 0.0, 1.0);

			// Overwrites the color the base just set. When reversed, the eased progress is
			// mirrored so brightness rises instead of falling.
			var color = 1.0f - ease.EaseF(Reversed ? 1.0f - val : val);
			particle.Color = Color.White * color;

			if(particle.Dead)
			{
				OnFinish?.Invoke();
			}
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			var orig = transformed;
			var time = (TimeSpan)particle.Tag;
			var value = Calc.Clamp((float)time.Divide(Duration), 0f, 1f);
			// With a tile width of 16 and progress 0.25, d is 2, or 6 when reversed; the copies
			// are drawn that far to the left and right.
			var d = Calc.Lerp(Reversed ? Engine.TileWidth / 2 : 0, Reversed ? 0 : Engine.TileWidth / 2, value);
			transformed = orig + new Vector3(d, 0, 0);
			base.RenderParticle2D(batch, particle, transformed);
			transformed = orig + new Vector3(-d, 0, 0);
			base.RenderParticle2D(batch, particle, transformed);
		}

		public override Particle EmitParticle()
		{
			this.particle = base.EmitParticle();
			return particle;
		}

		/// <summary>
		/// Reads or seeks the elapsed time of the last emitted particle. Before any emission it
		/// reads zero, and writes are dropped.
		/// </summary>
		public TimeSpan Elapsed
		{
			get
			{
				if(particle == null) 
					return TimeSpan.Zero;
				return (TimeSpan)particle.Tag;
			}
			set
			{
				if(particle != null)
				{
					particle.Tag = value;
				}
			}
		}
	}
}
