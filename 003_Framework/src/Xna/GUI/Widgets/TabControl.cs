/*
 * A selectable tab drawn as a frame with a text label. The label is full white when the tab is
 * selected or hovered and white at 70% otherwise. The mouse-over and mouse-out handlers and the
 * Selected setter each set the label color. Resizing keeps the label the same size as the tab, and
 * Text reads and writes the label's text directly.
 */
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public partial class TabControl : FrameWidget
    {
        private Label label;
        private bool selected;

        public TabControl(
            Microsoft.Xna.Framework.Rectangle area,
            string text,
            Font font,
            float fontSize,
            float opacity = 0.66f,
            Microsoft.Xna.Framework.Color? color = null,
            bool bold = false,
            bool italic = false)
            : this(null, area, text, font, fontSize, opacity, color, bold, italic)
        {
        }

        protected override void MouseOver(int x, int y)
        {
            label.FontColor = Microsoft.Xna.Framework.Color.White;
 
            base.MouseOver(x, y);
        }

        protected override void MouseOut(int x, int y)
        {
            // On leaving, the color falls back to whatever Selected implies, so the hover
            // highlight does not stick.
            label.FontColor = selected ? Microsoft.Xna.Framework.Color.White : Microsoft.Xna.Framework.Color.White * 0.7f;

            base.MouseOut(x, y);
        }

        public override void SetSize(int width, int height)
        {
            base.SetSize(width, height);

            // The label always covers the whole tab area.
            this.label.SetSize(width, height);
        }

        #region Accessors

        public string Text
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }

        public bool Selected
        {
            get { return this.selected; }
            set 
            { 
                this.selected = value;

                if (this.selected)
                {
                    this.label.FontColor = Microsoft.Xna.Framework.Color.White;
                }
                else
                {
                    // Scaling a Color by 0.7 also scales its alpha, so the result is a dimmed,
                    // partly transparent white.
                    this.label.FontColor = Microsoft.Xna.Framework.Color.White * 0.7f;
                }
            }
        }

        #endregion Accessors
    }
}
