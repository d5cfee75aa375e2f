/*
 * Plays the rise and sink of a multi-frame sprite, then bobs it while it is fully visible. Setting
 * Animation to Surface or Descend records a real-time start and a starting frame. Update must then
 * be called every tick to advance the frame and swap the drawn texture. When the sequence ends,
 * Update switches to Visible or Invisible, and those two states make Update return at once.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
	public class CratefishKingSprite : BasicSprite
	{
		public enum KingAnimation
		{
			Invisible,
			Visible,
			Surface,
			Descend
		}
		SourceTexture[] textures;
		
		TimeSpan startTime;

		KingAnimation animation;
		int frame;
		TimeSpan elapsed;
		TimeSpan surfaceTime;

		/// <summary>
		/// At least one frame is required, since frames[0] goes to the base. The sprite starts with
		/// no texture, so nothing is drawn.
		/// </summary>
		public CratefishKingSprite(params SourceTexture[] frames) : base(frames[0])
		{
			this.textures = frames;
			this.texture = null;
			animation = KingAnimation.Invisible;
			frame = textures.Length + 1;
		}
		
		public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
		{
			if (this.animation == KingAnimation.Visible)
			{
				// The bob is measured in game time from surfaceTime, which is set one second after
				// surfacing. The wave is doubled and rounded to whole pixels before shifting pos
				// upward.
				var add = Calc.Round(Calc.Wave(Timing.GameTime - surfaceTime, 2) * 2);
				pos.Y -= add;
			}
			base.Render(batch, pos, dir, color, occludes, z);
		}
		public void Update()
		{
			// Invisible and Visible come first in the enum, so this test skips both steady states.
			if ((int)animation <= (int)KingAnimation.Visible)
				return;

			
			TimeSpan length = TimeSpan.FromSeconds(0.15);
			// With 4 textures the whole sequence lasts 0.75 seconds.
			var totalLength = length.Multiply(textures.Length + 1);
			double time = (Timing.RealTime - startTime).Divide(totalLength);

			var emode = this.Animation == KingAnimation.Surface ? EaseMode.Out : EaseMode.In;
			var ease = new SineEase(emode);
			// Surface eases frame down from Length to -1, and Descend eases it up from 0 to
			// Length+1. The int cast truncates toward zero, so with 4 textures Surface reaches -1
			// only when time hits 1, and Descend reaches 5 only at the end.
			frame = (int)(this.Animation == KingAnimation.Surface ? Calc.Lerp(textures.Length, -1, ease.Ease(Calc.Clamp(time, 0, 1))) : Calc.Lerp(0, textures.Length + 1, ease.Ease(Calc.Clamp(time, 0, 1))));

			if (frame < 0)
			{
				animation = KingAnimation.Visible;
				surfaceTime = Timing.GameTime + TimeSpan.FromSeconds(1);
				texture = textures[0];
			}
			else if (frame == textures.Length)
			{
				// The index equal to Length has no texture, so the sprite is blank at the start of
				// Surface and just before Descend finishes.
				texture = null;
			}
			else if (frame > textures.Length)
			{
				animation = KingAnimation.Invisible;
				texture = null;
			}
			else
			{
				this.texture = textures[frame];
			}
		}

		public override bool IsMouseOver(Vector2 pos, Point mousePos)
		{
			// The hit point is lifted 15 pixels before the base test.
			return base.IsMouseOver(new Vector2(pos.X, pos.Y - 15f), mousePos);
		}

		public override ISprite Clone()
		{
			// The clone shares the frame array but starts Invisible.
			return new CratefishKingSprite(textures);
		}

		public KingAnimation Animation
		{
			get
			{
				return animation;
			}
			set
			{
				animation = value;
				// Any assignment restarts timing, even assigning the current value again.
				startTime = Timing.RealTime;
				elapsed = TimeSpan.Zero;
				switch (animation)
				{
				default:
					break;
				case KingAnimation.Descend:
					this.frame = 0;
					break;
				case KingAnimation.Surface:
					this.frame = textures.Length;
					break;
				case KingAnimation.Visible:
					this.texture = textures[0];
					break;
				case KingAnimation.Invisible:
					this.texture = null;
					break;
				}
			}
		}

		public override SourceTexture Portrait
		{
			get
			{
				return textures[0].GetFrame();
			}
		}
	}
}
