/*
 * Builds a tab: the name, the colour (black when none is given), the area and the opacity go to
 * the base constructor. One centred, click-through label with the tab's full size and no padding
 * is added. The tab starts unselected.
 */
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public partial class TabControl
    {
        public TabControl(
            string name,
            Microsoft.Xna.Framework.Rectangle area,
            string text,
            Font font,
            float fontSize,
            float opacity = 0.66f,
            Microsoft.Xna.Framework.Color? color = null,
            bool bold = false,
            bool italic = false)
            : base(name, color ?? Microsoft.Xna.Framework.Color.Black, area.X, area.Y, area.Width, area.Height, opacity)
        {
            Font = font;
            this.label = new Label(text, font, fontSize, 0, 0, area.Width, area.Height, new Padding(0), false, bold, italic, false)
            {
                TextAlign = TextAlign.Center,
                ClickThrough = true
            };
            AddChild(this.label);
            // Set after the label is added, so whatever the Selected setter does already finds the
            // label among the children.
            Selected = false;
        }
    }
}
