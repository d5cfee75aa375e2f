using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// A one-line text field: once focused it takes the typed text, backspace removes the last character,
    /// Ctrl+C and Ctrl+V copy and paste through the clipboard, and Enter submits the text.
    /// </summary>
    public class TextBox : Label
    {
        private string value = "";

        public TextBox(Font font, int x, int y, int width, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : this(font, font.DefaultSize, x, y, width, bold, italic, stripControlCodes)
        {
        }

        public TextBox(Font font, float fontSize, int x, int y, int width, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : base("", "", font, fontSize, x, y, width, font.GetLineSize(fontSize, bold, italic) + DefaultPadding.Top + DefaultPadding.Bottom,
                DefaultPadding, true, bold, italic, false, stripControlCodes)
        {
            canFocus = true;
            IgnoreNewline = true;
        }

        protected override bool KeyPressed(char c)
        {
            if (c == '\0')
                return false;
            if (c == '\r' || c == '\n')
            {
                Submit(value);
            }
            else if (c == '\b')
            {
                if (value.Length > 0)
                    Text = value.Substring(0, value.Length - 1);
            }
            else if (c == (char)3)
            {
                GuiManager.SetClipboardData(value);
            }
            else if (c == (char)22)
            {
                Append(GuiManager.GetClipboardData());
            }
            else if (!char.IsControl(c))
            {
                Append(c.ToString());
            }
            return true;
        }

        private void Append(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            string newValue = value + text.Replace("\r", "").Replace("\n", "");
            if (MaxTextWidth > 0 && Font.CalcWidth(newValue, FontSize, Bold, Italic) > MaxTextWidth)
                return;
            Text = newValue;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Keep the end of the text and the caret in view.
            int textWidth = Font.CalcWidth(base.Text, FontSize, Bold, Italic);
            int room = Width - TextPadding.Left - TextPadding.Right - 2;
            textOffset = textWidth > room ? room - textWidth : 0;

            base.Render(batch, x, y);

            if (HasFocus)
            {
                int caretX = x + TextPadding.Left + textOffset + textWidth;
                batch.Draw(borderTexture, new Rectangle(caretX, y + TextPadding.Top, 1, Height - TextPadding.Top - TextPadding.Bottom), FontColor * Opacity);
            }
        }

        /// <summary>
        /// The text typed, as typed.
        /// </summary>
        public new string Text
        {
            get { return value; }
            set
            {
                this.value = value ?? "";
                base.Text = this.value;
            }
        }

        /// <summary>
        /// The widest the text may grow, in pixels; 0 for no limit.
        /// </summary>
        public int MaxTextWidth { get; set; }
    }
}
