using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Audio;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents a Widget that gives a label (text) user-interaction capabilities including mouse and keyboard inputs at the window level.
	/// </summary>
	public class ButtonWidget : Widget
	{
		static Texture2D _borderTexture = null;
		static Texture2D _glossTexture = null;

		/// <summary>
		/// Gets/sets the default sound played when an ButtonWidget gets clicked.
		/// </summary>
		public static Sound DefaultClickSound = null;

		string text;
		/// <summary>
		/// Gets/sets the text displayed by this ButtonWidget.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				RecalculatePadding();
			}
		}

		/// <summary>
		/// Gets/sets the default padding to use when locking a size for the ButtonWidget and a text size simultaneously.
		/// </summary>
		public static Padding DefaultPadding = new Padding(15, 5);
		/// <summary>
		/// Gets the padding of this ButtonWidget.
		/// </summary>
		protected Padding padding;

		bool skinned;

		bool down;

		Sound clickSound;
		/// <summary>
		/// Gets/sets the sound played when this ButtonWidget is clicked.
		/// </summary>
		public virtual Sound ClickSound
		{
			get
			{
				return clickSound;
			}
			set
			{
				clickSound = value;
			}
		}

		bool bold;
		/// <summary>
		/// Gets/sets whether this ButtonWidget's text should be bold.
		/// </summary>
		public bool Bold
		{
			get
			{
				return bold;
			}
			set
			{
				bold = value;
				RecalculateWindowArea();
			}
		}
		bool italic;
		/// <summary>
		/// Gets/sets whether this ButtonWidget's text should be italic.
		/// </summary>
		public bool Italic
		{
			get
			{
				return italic;
			}
			set
			{
				italic = value;
				RecalculateWindowArea();
			}
		}

		public ButtonWidget(string text, Font font, int x, int y, bool skinned = true)
			: this("", text, font, x, y, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, int x, int y, bool skinned = true)
			: this(name, text, font, 0, x, y, DefaultPadding, skinned)
		{
		}

		public ButtonWidget(string text, Font font, float ptSize, int x = 0, int y = 0, bool skinned = true)
			: this("", text, font, ptSize, x, y, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, float ptSize, int x, int y, bool skinned = true)
			: this(name, text, font, ptSize, x, y, DefaultPadding, skinned)
		{
		}

		public ButtonWidget(string text, Font font, int x, int y, Padding padding, bool skinned = true)
			: this("", text, font, x, y, padding, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, int x, int y, Padding padding, bool skinned = true)
			: this(name, text, font, 0, x, y, padding, skinned)
		{
		}

		public ButtonWidget(string text, Font font, float ptSize, int x, int y, Padding padding, bool skinned = true)
			: this("", text, font, ptSize, x, y, padding, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, float ptSize, int x, int y, Padding padding, bool skinned = true)
			: base(name, x, y, 0, 0)
		{
			this.skinned = skinned;

			this.text = text;
			this.padding = padding;
			this.Font = font;
			this.FontSize = ptSize;
			if (this.FontSize == 0)
			{
				this.FontSize = Font.DefaultSize;
			}

			RecalculateWindowArea();

			this.clickSound = ButtonWidget.DefaultClickSound;
		}

		public ButtonWidget(string text, Font font, int x, int y, int width, int height, bool skinned = true)
			: this("", text, font, x, y, width, height, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, int x, int y, int width, int height, bool skinned = true)
			: this(name, text, font, 0, x, y, width, height, skinned)
		{
		}

		public ButtonWidget(string text, Font font, float ptSize, int x, int y, int width, int height, bool skinned = true)
			: this("", text, font, ptSize, x, y, width, height, skinned)
		{
		}
		public ButtonWidget(string name, string text, Font font, float ptSize, int x, int y, int width, int height, bool skinned = true)
			: this(name, text, font, ptSize, x, y,
			new Padding(width - font.CalcWidth(text, ptSize == 0 ? font.DefaultSize : ptSize), height - font.GetLineSize(ptSize == 0 ? font.DefaultSize : ptSize)), skinned)
		{
		}

		/// <summary>
		/// Asynchronous event handler which is called when the FontSize property changes.
		/// </summary>
		/// <param name="fromSize"></param>
		/// <param name="toSize"></param>
		protected override void FontSizeChanged(float fromSize, float toSize)
		{
			base.FontSizeChanged(fromSize, toSize);

			RecalculateWindowArea();
		}
		private void RecalculateWindowArea()
		{
			SetSize(Font.CalcWidth(text, FontSize, bold, italic) + padding.X, Font.GetLineSize(FontSize, bold, italic) + padding.Y);
		}

		/// <summary>
		/// Begins sprite batching using SpriteSortMode.Immediate and BlendState.AlphaBlend.
		/// This method exists to prevent flickering because AlphaTestSpriteBatches.Draw() method calls Begin and End several times per frame.
		/// </summary>
		/// <param name="batch">The SpriteBatch to render to.</param>
		protected override void BeginRender(SpriteBatch batch)
		{
			if (skinned)
			{
				base.BeginRender(batch);
				return;
			}

			batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
		}
		/// <summary>
		/// Draws this ButtonWidget.
		/// </summary>
		/// <param name="batch">The SpriteBatch to render to.</param>
		/// <param name="x">The X component of the position to draw.</param>
		/// <param name="y">The Y component of the position to draw.</param>
		protected override void Render(SpriteBatch batch, int x, int y)
		{
			var padOffset = new Point(0, 0);

			if (skinned)
			{
				if (down)
				{
					padOffset.X = 1;
					padOffset.Y = 1;
				}

				batch.Draw(glossTexture, new Rectangle(x + (2 + padOffset.X), y + (2 + padOffset.Y), windowArea.Width - 5, ((windowArea.Height) - 5) / 2), Color.White * 0.66f * Opacity);
				batch.Draw(borderTexture, new Rectangle(x, y, windowArea.Width, 1), Color.Gray * Opacity);
				batch.Draw(borderTexture, new Rectangle(x, y, 1, windowArea.Height), Color.Gray * Opacity);
				batch.Draw(borderTexture, new Rectangle(x, y + Math.Max(windowArea.Height - 1, 0), windowArea.Width, 1), Color.Gray * Opacity);
				batch.Draw(borderTexture, new Rectangle(x + Math.Max(windowArea.Width - 1, 0), y, 1, windowArea.Height), Color.Gray * Opacity);
			}

			var samplerState = SamplerState.LinearClamp;

			batch.End();
			batch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, samplerState, null, null);

			Font.DrawString(batch, text, FontSize, x + padding.Left + padOffset.X, y + padding.Top + padOffset.Y, FontColor * Opacity * (IsEnabled ? 1 : 0.66f), bold, italic);
		}

		/// <summary>
		/// Fits the padding to the text area.
		/// </summary>
		public void RecalculatePadding()
		{
			var textSize = Font.CalcDimensions(text, FontSize, bold, italic);
			padding = new Padding(Width - textSize.X, Height - textSize.Y);
		}

		private void SetText(string text)
		{
			this.text = text;
			RecalculateWindowArea();
		}

		private void UpdateButtonState(int x, int y)
		{
			if (x < 0 || y < 0 || x >= windowArea.Width || y >= windowArea.Height)
			{
				down = false;
			}
			else
			{
				down = true;
			}
		}
		protected override void MouseMove(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
		{
			if (leftButton)
			{
				UpdateButtonState(x, y);
			}
			base.MouseMove(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
		}
		protected override void MouseDown(int x, int y, MouseButton button)
		{
			if (button == MouseButton.Left)
			{
				UpdateButtonState(x, y);
			}
			base.MouseDown(x, y, button);
		}
		protected override void MouseOut(int x, int y)
		{
			down = false;
			base.MouseOut(x, y);
		}
		protected override void MouseUp(int x, int y, MouseButton button)
		{
			if (button == MouseButton.Left)
			{
				down = false;
			}
			base.MouseUp(x, y, button);
		}

		/// <summary>
		/// Method which is invoked when the mouse pointer hits this ButtonWidget and the left mouse button is down on it.
		/// </summary>
		public override void Click()
		{
			if (clickSound != null)
			{
				clickSound.Play();
			}
			base.Click();
		}

		private void CreateTextures()
		{
			_borderTexture = new Texture2D(GuiManager.GraphicsDevice, 1, 1);

			var data = new Color[] { Color.White };
			_borderTexture.SetData(data);

			_glossTexture = new Texture2D(GuiManager.GraphicsDevice, 1, 16);

			var colors = new Color[16];
			for (int i = 0; i < 16; i++)
			{
				colors[i] = new Color((16 - i) * 0.0625f, (16 - i) * 0.0625f, (16 - i) * 0.0625f, (16 - i) * 0.0625f);
			}

			_glossTexture.SetData(colors);
		}
		Texture2D borderTexture
		{
			get
			{
				if (_borderTexture == null)
				{
					CreateTextures();
				}

				return _borderTexture;
			}
		}
		Texture2D glossTexture
		{
			get
			{
				if (_glossTexture == null)
				{
					CreateTextures();
				}

				return _glossTexture;
			}
		}
	}
}
