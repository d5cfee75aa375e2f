using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents an X Label (Widget) that allows you to delete a KeybindControl.
	/// </summary>
	public class KeybindDeleteControl : Label
	{
		KeybindControl keybindControl;
		/// <summary>
		/// Gets the KeybindControl associated with (related to) this KeybindDeleteControl.
		/// </summary>
		public KeybindControl KeybindControl
		{
			get
			{
				return keybindControl;
			}
		}

		/// <summary>
		/// The resting level is 0.25 and the hover level is 0.5. A click briefly shows 1.
		/// </summary>
		float lowOpacity = 0.25f;
		float midOpacity = 0.5f;

		/// <summary>
		/// Constructs a new KeybindDeleteControl.
		/// </summary>
		/// <param name="keybindControl">The KeybindControl associated with this KeybindDeleteControl.</param>
		public KeybindDeleteControl(KeybindControl keybindControl, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false)
			: base("x", font, font.DefaultSize, x, y, width, height, new Padding(0), false, bold, italic, false, false)
		{
			this.TextAlign = TextAlign.Center;
			this.SetOpacity(lowOpacity, false);

			this.keybindControl = keybindControl;
		}

		protected override void MouseOver(int x, int y)
		{
			base.MouseOver(x, y);

			this.SetOpacity(midOpacity, false);
		}

		protected override void MouseOut(int x, int y)
		{
			base.MouseOut(x, y);

			SetOpacity(lowOpacity, false);
		}

		public override void Click()
		{
			base.Click();

			// The click flashes full opacity, then returns with the flag set to the hover level
			// rather than the resting one, since the cursor is still over the control.
			this.SetOpacity(1f, false);
			this.SetOpacity(midOpacity, true);
		}
	}
}
