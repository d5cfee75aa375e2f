/*
 * Wraps a Label as a drop-down menu entry, so the item keeps no state of its own: the text and the
 * enabled state are read from and written to the label, and the click handler is attached to the
 * label's click event once, when the item is made.
 */
namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// An entry of a <see cref="DropDownMenu"/>: the label shown, which calls the entry's click handler.
    /// </summary>
    public class MenuItem
    {
        private Label widget;

        public MenuItem(Label widget, ClickEventHandler onClick)
        {
            this.widget = widget;
            // With a null handler this constructor attaches nothing to the label.
            if (onClick != null)
            {
                widget.OnClick += onClick;
            }
        }

        public Label Widget
        {
            get { return widget; }
        }

        public string Text
        {
            get { return widget.Text; }
            set { widget.Text = value; }
        }

        public bool Enabled
        {
            get { return widget.IsEnabled; }
            // Goes through Enable or Disable, so the getter, which reads IsEnabled, shows the new
            // state at once.
            set
            {
                if (value)
                    widget.Enable();
                else
                    widget.Disable();
            }
        }
    }
}
