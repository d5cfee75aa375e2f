/*
 * Spray emitter that hands its textures to successive particles in order, returning to the first
 * after the last.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class SequentialSprayEmitter: SprayEmitter
	{
		/// <summary>
		/// Slot in Textures for the next particle; a subclass that reads it after base.EmitParticle
		/// sees the slot after the one just used.
		/// </summary>
		protected int index = 0;

		public SequentialSprayEmitter(IEntity entity, params SourceTexture[] textures):
			this(true, textures)
		{
			// Places the emitter at the entity's world position and registers it with the entity
			// before starting it.
			Position = Renderer.EntityToWorld(entity);
			entity.AttachEmitter(this);
			Start();
		}

		public SequentialSprayEmitter(params SourceTexture[] textures):
			this(false, textures)
		{
		}

		public SequentialSprayEmitter(bool start, params SourceTexture[] textures):
			base(start, textures)
		{
			DebrisCount = Textures.Length;
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			((SprayParticleInfo)particle.Tag).Source = Textures[index];
			index = (index + 1).Wrap(Textures.Length);
			return particle;
		}
	}
}
