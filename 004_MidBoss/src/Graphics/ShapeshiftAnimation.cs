/*
 * Swaps an entity's sprite from one look to another over 1.5 seconds with a flicker between the
 * two. Start plays sounds and attaches magic and stamina emitters to the entity. Animate chooses a
 * sprite each frame, and Finish leaves the target sprite unless the animation was cancelled.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MidBoss.Graphics
{
	public class ShapeshiftAnimation : Animation
	{
		EasingFormula ease = new SineEase(EaseMode.Out);
		Sprites.ISprite fromSprite;
		Sprites.ISprite toSprite;

		public ShapeshiftAnimation(IEntity entity, Sprites.ISprite from, Sprites.ISprite to)
			: base(AnimationType.Other, entity, TimeSpan.FromSeconds(1.5))
		{
			this.fromSprite = from;
			this.toSprite = to;
		}

		public override void Start()
		{
			base.Start();

			if (cancelled)
				return;

			var snd = Resources.GetSound("sound_shapeshift");
			if (snd != null)
				snd.Play();

			IEmitter magic = new MagicEmitter(TimeSpan.FromSeconds(1.5));
			magic.IsAttackEmitter = false;
			Parent.AttachEmitter((Emitter)magic);
			magic.Start();

			magic = new StaminaEmitter(TimeSpan.FromSeconds(1.5));
			magic.IsAttackEmitter = false;
			Parent.AttachEmitter((Emitter)magic);
			magic.Start();

			snd = Resources.GetSound("sound_magic");
			if (snd != null)
				snd.Play(0.5f);
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			// Time is stepped in 1/20 s units, so the sprite can change at most 20 times a second.
			double timeSecs = (int)(time.TotalSeconds * 20) / 20d;
			double wave = Calc.Wave(timeSecs * 7d * MathHelper.TwoPi);
			double timeRange = Calc.Clamp(timeSecs / duration.TotalSeconds, 0d, 1d);
			double ease = this.ease.Ease(timeRange);
			// As the eased progress rises, this average stays above 0.5 for more of each wave
			// cycle, so the target sprite shows more and more often.
			double avg = (ease + wave) / 2;

			Parent.Sprite = (avg < 0.5) ? fromSprite : toSprite;
		}

		public override void Finish()
		{
			base.Finish();

			if (!cancelled)
				Parent.Sprite = toSprite;
		}
	}
}
