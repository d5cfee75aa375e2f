/*
 * Shows a frame where the player picks one of two control orientations by clicking its picture, or
 * opens the options menu instead. Each side stacks a WASD image over a QEZC image at the same
 * spot, and Update fades the WASD images' alpha in and out so the two layouts alternate. A click
 * on either picture raises OnChoice, with true for the screen layout and false for the world
 * layout. The click counts only after a left press went down on that picture.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI
{
	public class ControlStyle : FrameWidget
	{
		public event ControlStyleOptionsHandler OnOptions;
		public event ControlStyleChoiceHandler OnChoice;

		private ImageWidget imgScreenWasd, imgWorldWasd;

		private TimeSpan? startTime;

		public ControlStyle(Font font, float ptSize, SourceTexture screenWasd, SourceTexture screenQezc, SourceTexture worldWasd, SourceTexture worldQezc) :
			base("Control Style", Engine.Colors.MiscMenuBackground, 0, 0, 1, 1, 0.85f)
		{
			const int padding = 15;
			this.Font = font;
			this.FontSize = ptSize;

			// The width fits two pictures side by side, with padding to the left, between them and
			// to the right.
			this.SetWidth(screenWasd.Width * 2 + padding * 3);

			var label = new Label("Choose an orientation", Font, FontSize);
			label.SetPosition((Width - label.Width) / 2, padding);
			AddChild(label);

			// ClickThrough on the lower QEZC image lets clicks reach the WASD image added over it.
			var qezcScreen = new ImageWidget(screenQezc, padding, label.Bottom + padding) { ClickThrough = true };
			imgScreenWasd = new ImageWidget(screenWasd, padding, qezcScreen.Y);
			AddChild(qezcScreen);
			AddChild(imgScreenWasd);
			imgScreenWasd.OnMouseDown += (Widget source, int x, int y, MouseButton button) =>
			{
				if (button == MouseButton.Left)
				{
					screenWasDown = true;
				}
			};
			imgScreenWasd.OnClick += (Widget w) =>
			{
				if (screenWasDown)
					if (OnChoice != null)
						OnChoice(true);
			};

			var qezcWorld = new ImageWidget(worldQezc, Width - padding - worldQezc.Width, qezcScreen.Y) { ClickThrough = true };
			imgWorldWasd = new ImageWidget(worldWasd, Width - padding - worldWasd.Width, qezcScreen.Y);
			AddChild(qezcWorld);
			AddChild(imgWorldWasd);
			imgWorldWasd.OnMouseDown += (Widget source, int x, int y, MouseButton button) =>
			{
				if (button == MouseButton.Left)
				{
					worldWasDown = true;
				}
			};
			imgWorldWasd.OnClick += (Widget w) =>
			{
				if (worldWasDown)
					if (OnChoice != null)
						OnChoice(false);
			};

			var forMore = new Label("Both of these suck,", Font, FontSize);
			AddChild(forMore);

			var options = new ButtonWidget("Open Options Menu", Font, FontSize);
			AddChild(options);
			options.OnClick += (Widget w) =>
			{
				if (OnOptions != null)
					OnOptions();
			};

			// The label and button are centred as one pair, and the button is centred vertically
			// on the label's line.
			var fmWidth = (Width - (forMore.Width + options.Width)) / 2;
			forMore.SetPosition(fmWidth, qezcScreen.Bottom + padding);
			options.SetPosition(fmWidth + forMore.Width, forMore.Y + (forMore.Height - options.Height) / 2);

			var keysStartHeight = options.Bottom + padding;
			var textTop = new Label("Keys can be rebound at any time in the options menu", Font, FontSize);
			textTop.SetPosition((Width - textTop.Width) / 2, keysStartHeight);
			AddChild(textTop);

			var textBottom = new Label("You can also use the mouse or numpad to move", Font, FontSize);
			// Starting 5 pixels above textTop's bottom tightens the gap between the two lines.
			textBottom.SetPosition((Width - textBottom.Width) / 2, textTop.Bottom - 5);
			AddChild(textBottom);

			this.SetHeight(textBottom.Bottom + padding);
		}

		private bool screenWasDown, worldWasDown;

		protected override TimeSpan? Update(TimeSpan currentTime)
		{
			if (!startTime.HasValue)
			{
				startTime = currentTime;
			}

			var elapsed = (currentTime - startTime.Value).TotalSeconds;
			// The sine is mapped to 0..1, Lerp stretches it to -2..3, and the clamp cuts it back
			// to 0..1, so the images are fully clear or fully opaque most of the time. A sine of 0
			// gives alpha 0.5, a sine above 0.2 gives full alpha and a sine below -0.2 gives none.
			// One cycle takes about 6.28 seconds.
			var value = (Math.Sin(elapsed / 1d) + 1d) / 2d;
			value = Calc.Lerp(-2d, 3d, value);
			var color = Color.White * (float)Calc.Clamp(value, 0d, 1d);
			imgWorldWasd.Color = color;
			imgScreenWasd.Color = color;

			return base.Update(currentTime);
		}
	}
}
