/*
 * Turns a centered, focusable label into a keybind slot that raises OnRequestKeybind with itself
 * when it gains focus. The handler is expected to finish with Bind, which sets the text and
 * unfocuses, or with CancelBind, which only unfocuses. The mouse, focus and hide handlers share
 * bgOpacity and mouseOver to drive a white background under the text: faint while hovered,
 * stronger while focused, none otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Galsavel.Framework.IO;
using Galsavel.Framework.Xna.Fonts;

using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents a Label Widget that assigns keybinds.
	/// </summary>
	public class KeybindControl : Label
	{
		bool mouseOver;
		float bgOpacity;

		/// <summary>
		/// lowOpacity is the hover level and highOpacity the focused level.
		/// </summary>
		float lowOpacity = 0.25f;
		float highOpacity = 0.5f;

		/// <summary>
		/// OnRequestKeybind event handler is fired when a request is made to assign a keybind to this KeybindControl.
		/// </summary>
		public event RequestKeybindHandler OnRequestKeybind;

		public KeybindControl(string name, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false)
			: base(name, "", font, font.DefaultSize, x, y, width, height, new Padding(0), true, bold, italic, false, false)
		{
			this.TextAlign = TextAlign.Center;

			this.canFocus = true;

			this.bgOpacity = 0.0f;
		}

		protected override void MouseOver(int x, int y)
		{
			base.MouseOver(x, y);

			mouseOver = true;

			// While focused, hovering leaves the stronger focused background in place.
			if (!HasFocus)
			{
				bgOpacity = lowOpacity;
			}
		}

		protected override void MouseOut(int x, int y)
		{
			base.MouseOut(x, y);

			mouseOver = false;

			if (!HasFocus)
			{
				bgOpacity = 0.0f;
			}
		}

		protected override void Hidden(ref bool cancel)
		{
			base.Hidden(ref cancel);

			this.bgOpacity = 0;
			this.mouseOver = false;
		}

		public override void LostFocus()
		{
			base.LostFocus();

			// Drops back to the hover level if the pointer is still over the control; otherwise
			// hides the background.
			if (!mouseOver)
			{
				this.bgOpacity = 0;
			}
			else
			{
				this.bgOpacity = lowOpacity;
			}
		}

		/// <summary>
		/// Method which is invoked when this KeybindControl gets focus. Will start listening for key inputs.
		/// </summary>
		public override void SetFocus()
		{
			base.SetFocus();

			// A disabled control still takes focus but raises no request.
			if (!IsEnabled) return;

			if (OnRequestKeybind != null)
			{
				OnRequestKeybind(this);
			}
		}

		public void Bind(string text)
		{
			// When disabled, the text is left unchanged.
			if (!IsEnabled) return;

			this.Text = text;
			this.Unfocus();
		}

		public void CancelBind()
		{
			this.Unfocus();
		}

		protected override void BeginRender(SpriteBatch batch)
		{
			var samplerState = SamplerState.PointClamp;

			batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, samplerState, null, null);
		}

		protected override void Render(SpriteBatch batch, int x, int y)
		{
			// Checked every frame, so a focused control draws at highOpacity whatever the mouse
			// events set.
			if (HasFocus)
			{
				bgOpacity = highOpacity;
			}

			if (bgOpacity > 0)
			{
				batch.Draw(borderTexture, new Rectangle(0, 0, windowArea.Width, windowArea.Height), Color.White * bgOpacity * Opacity);
			}

			base.Render(batch, x, y);
		}
	}
}
