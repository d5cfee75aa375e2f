/*
 * A buff animation using the given sound or the stamina sound, lasting the given duration or else
 * that sound's length, with stamina particles emitted for half the duration.
 */
using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Color = Microsoft.Xna.Framework.Color;
using Galsavel.Framework;

namespace MidBoss.Graphics
{
	public class StaminaBuffAnimation : BuffAnimation
	{
		public StaminaBuffAnimation(IMobile mobile, Sound sound = null, TimeSpan? duration = null) : base(mobile, sound ?? Resources.GetSound("sound_stamina"), duration ?? (sound ?? Resources.GetSound("sound_stamina")).Duration)
		{
		}

		protected override Emitter CreateEmitter() => new StaminaEmitter(duration.Divide(2));
	}
}
