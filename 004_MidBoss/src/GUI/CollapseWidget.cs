/*
 * Draws a 12-pixel arrow toggle that flips between a left-facing and a right-facing frame on each
 * click. It can play a click sound, and it dims to 75% when the mouse is not over it.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;


namespace MidBoss.GUI
{
	public class CollapseWidget : ImageWidget
	{
		private SourceTexture leftTexture, rightTexture;

		public CollapseWidget(ContentManager content, int x, int y) :
			base(content.LoadTexture(Path.Combine("widgets", "collapse_lr")), x, y)
		{
			// The loaded sheet holds two 12x12 frames side by side. The left frame at x 0 replaces
			// the whole texture, and the right frame uses the same texture at x 12.
			leftTexture = (Texture = new SourceTexture(Texture.Texture, new Rectangle(0, 0, 12, 12))) as SourceTexture;
			rightTexture = new SourceTexture(leftTexture.Texture, new Rectangle(12, 0, 12, 12));

			this.SetSize(Texture.Width, Texture.Height);
			EnforceClipping = false;
		}

		protected override void Render(SpriteBatch batch, int x, int y)
		{
			Color = Color.White * (isMouseOver ? 1 : 0.75f);
			base.Render(batch, x, y);
		}

		public override void Click()
		{ Click(true); }

		public void Click(bool playSound)
		{
			// The frame flips before base.Click, so code that base.Click runs already sees the new
			// FacingRight.
			if (Texture == leftTexture) { Texture = rightTexture; }
			else { Texture = leftTexture; }

			base.Click();
			if (playSound)
			{
				var sound = Resources.GetSound("sound_ui_click");
				if (sound != null)
				{
					sound.Play();
				}
			}
		}

		public bool FacingRight
		{
			get { return Texture == rightTexture; }
			set { Texture = value ? rightTexture : leftTexture; }
		}
	}
}
