/*
 * Emits spray particles for a candlestick made of a top and a bottom texture, with the sequential
 * base choosing them in turn. Each particle starts at the emitter position with no rotation, and
 * the top piece is raised by half the copper tall candlestick sprite's height.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class CandlestickSprayEmitter: SequentialSprayEmitter
	{
		public CandlestickSprayEmitter(IEntity entity, SourceTexture top, SourceTexture bottom): 
			base(entity, top, bottom)
		{
		}
		public CandlestickSprayEmitter(SourceTexture top, SourceTexture bottom):
			this(false, top, bottom)
		{
		}
		public CandlestickSprayEmitter(bool start, SourceTexture top, SourceTexture bottom):
			base(start, top, bottom)
		{
		}

		public override Galsavel.Framework.Xna.Particles.Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			// The base call has already moved index on, so with two textures, index 1 means this
			// particle took Textures[0], the top texture.
			if(index == 1)
			{
				particle.Position = Position;
				particle.Position.Y += Renderer.HeightToWorld((Resources.GetSprite("tallcandlestick_copper").Portrait.Height / 2));
			}
			else
			{
				particle.Position = Position;
			}
			particle.LastPosition = particle.Position;
			particle.Rotation = 0;
			return particle;
		}
	}
}
