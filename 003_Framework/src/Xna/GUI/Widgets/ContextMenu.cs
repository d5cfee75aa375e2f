using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents a DropDownMenu that can popup over the mouse position.
	/// </summary>
	public class ContextMenu : DropDownMenu
	{
		/// <summary>
		/// Constructs a new ContextMenu.
		/// </summary>
		public ContextMenu(Color color, Font font, float ptSize = 0, bool bold = false, bool italic = false)
			: base(color, font, ptSize, bold, italic, true)
		{
			// The menu starts hidden and appears only when it is shown.
			this.visible = false;
		}

		protected override void Shown(ref bool cancel)
		{
			// The menu moves to the cursor before base.Shown runs, so it opens at the current
			// mouse position each time.
			this.SetPosition(new Point(GuiManager.Mouse.X, GuiManager.Mouse.Y));

			base.Shown(ref cancel);
		}
	}
}
