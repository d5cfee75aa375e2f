/*
 * Plays an optional sound and attaches an optional particle emitter to a mobile for a fixed
 * duration. Subclasses supply the emitter by overriding CreateEmitter.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;

namespace MidBoss.Graphics
{
	public class BuffAnimation : Animation
	{
		private Sound sound;

		public float Volume
		{
			get; set;
		}

		public BuffAnimation(Entities.IMobile mobile, Sound sound, TimeSpan duration) :
			base(AnimationType.Scaled, mobile, duration)
		{
			// Volume is used only when Start plays the sound, so change it before Start.
			Volume = 1f;
			this.sound = sound;
			pauses = true;
		}

		public override void Start()
		{
			base.Start();

			if (sound != null)
				sound.Play(Volume, 0f);

			// Emitters are created only when the engine's OtherAnimations switch is on.
			if (Engine.OtherAnimations)
			{
				var emitter = CreateEmitter();

				if (emitter != null)
					Parent.AttachEmitter(emitter);
			}
		}

		/// <summary>
		/// Returning null attaches nothing.
		/// </summary>
		protected virtual Emitter CreateEmitter()
		{
			return null;
		}

		public Sound Sound
		{
			get { return sound; }
			set { sound = value; }
		}
	}
}
