/*
 * A buff animation that plays the given sound, or the magic sound when none is given, for that
 * sound's length, and emits magic particles for half of it.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Color = Microsoft.Xna.Framework.Color;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class MagicBuffAnimation : BuffAnimation
	{
		public MagicBuffAnimation(IMobile mobile, Sound sound = null) : base(mobile, sound ?? Resources.GetSound("sound_magic"), sound != null ? sound.Duration : Resources.GetSound("sound_magic").Duration)
		{
		}

		protected override Emitter CreateEmitter() => new MagicEmitter(duration.Divide(2));
	}
}
