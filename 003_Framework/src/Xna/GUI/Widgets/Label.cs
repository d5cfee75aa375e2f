/*
 * Shows a string in a chosen font. Raw text is stored as given and turned into display text: lone
 * '[' characters are doubled when StripControlCodes is on, tabs become spaces, and other control
 * characters are dropped. When auto-sizing is on, the widget is resized to one line of that text
 * plus padding. Render builds a SpriteString on first use and reuses it, only updating its colour
 * and position. Any change that affects layout sets it to null so the next Render rebuilds it.
 * Text is aligned inside the window area minus padding and shifted by View; an optional one-pixel
 * border uses a shared 1x1 texture.
 */
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Text;
using TextureFontLib;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class Label : Widget
    {
        /// <summary>
        /// Shared by every Label and created on first read of borderTexture, so no graphics device
        /// is needed when a label is constructed.
        /// </summary>
        private static Texture2D _borderTexture;
 
        /// <summary>
        /// Text exactly as last passed to SetText, kept so that the tab, newline and strip settings
        /// can reprocess it later.
        /// </summary>
        private string rawText;
        /// <summary>
        /// Text after escaping and ProcessText; this is what is measured, drawn and returned by
        /// Text.
        /// </summary>
        private string text;
        private Padding padding;
        private bool bold;
        private bool italic;
        private bool border;
        private TextAlign textAlign = TextAlign.TopLeft;
        private bool autoSize;
        
        private int borderSize = 1;
        /// <summary>
        /// Added to the drawing X in Render, so subclasses can shift the text without changing
        /// alignment.
        /// </summary>
        protected int textOffset;
        private Color borderColor;
        private bool ignoreTab;
        private bool ignoreNewline;
        private bool stripControlCodes = true;
        private bool wordWrap;
        private int tabSize = 4;
        /// <summary>
        /// Cached drawable string; null means Render must create it again with the current text,
        /// style, colour and wrap width.
        /// </summary>
        SpriteString spriteStr;
 
        public Label(string text, Font font, int x = 0, int y = 0, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : this("", text, font, x, y, bold, italic, stripControlCodes)
        { }
 
        /// <summary>
        /// Passes zero width and height with autoSize true, so the label ends up sized to its text
        /// at the font's default size.
        /// </summary>
        public Label(string name, string text, Font font, int x, int y, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : this(name, text, font, x, y, 0, 0, bold, italic, true, stripControlCodes)
        { }
 
        public Label(string text, Font font, float ptSize, int x = 0, int y = 0, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : this("", text, font, ptSize, x, y, bold, italic, stripControlCodes)
        { }
 
        public Label(string name, string text, Font font, float ptSize, int x, int y, bool bold = false, bool italic = false, bool stripControlCodes = false)
            : this(name, text, font, ptSize, x, y, 0, 0, DefaultPadding, false, bold, italic, true, stripControlCodes)
        { }
 
        public Label(string text, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false, bool autoSize = true, bool stripControlCodes = false)
            : this("", text, font, x, y, width, height, bold, italic, autoSize, stripControlCodes)
        { }
 
        public Label(string name, string text, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false,
            bool autoSize = true, bool stripControlCodes = false)
            : this(name, text, font, font.DefaultSize, x, y, width, height, DefaultPadding, false, bold, italic, autoSize, stripControlCodes)
        { }
 
        public Label(string text, Font font, float ptSize, int x, int y, int width, int height, bool bold = false, bool italic = false,
            bool autoSize = true, bool stripControlCodes = false)
            : this("", text, font, ptSize, x, y, width, height, DefaultPadding, false, bold, italic, autoSize, stripControlCodes)
        { }
 
        public Label(string text, Font font, float ptSize, int x, int y, int width, int height, Padding padding, bool border = false,
            bool bold = false, bool italic = false, bool autoSize = true, bool stripControlCodes = false)
            : this("", text, font, ptSize, x, y, width, height, padding, border, bold, italic, autoSize, stripControlCodes)
        { }
 
        /// <summary>
        /// The base widget gets zero padding; this label keeps its own padding for text placement
        /// only.
        /// </summary>
        public Label(string name, string text, Font font, float ptSize, int x, int y, int width, int height, Padding padding, bool border,
            bool bold = false, bool italic = false, bool autoSize = true, bool stripControlCodes = false)
            : base(name, x, y, width, height, new Padding(0))
        {
            this.padding = padding;
            Font = font;
            fontSize = ptSize;
            // At this point autoSize is still false and stripControlCodes still holds its initial
            // true, so the text is escaped and not yet resized.
            SetText(text, true);
            this.border = border;
            this.bold = bold;
            this.italic = italic;
            this.autoSize = autoSize;
            this.borderColor = DefaultBorderColor;
            spriteStr = null;
            // If the argument is false, this differs from the initial true and the setter
            // reprocesses rawText without escaping; for example "a[b" is first stored as "a[[b"
            // and then back as "a[b".
            StripControlCodes = stripControlCodes;
            // A fixed-size label turns on EnforceClipping, since its size is not measured to fit
            // the text.
            if(!autoSize)
            {
                EnforceClipping = true;
            }
            else
            {
                Resize();
            }
        }



        /// <summary>
        /// Auto-sized labels resize, which also clears the cache; fixed-size labels only drop the
        /// cached string so it is rebuilt at the new size.
        /// </summary>
        protected override void FontSizeChanged(float fromSize, float toSize)
        {
            //resize
            base.FontSizeChanged(fromSize, toSize);
            if (autoSize)
            {
                Resize();
            }
            else
            {
                spriteStr = null;
            }
        }

        /// <summary>
        /// Width is the single-line width of the processed text, and height is exactly one line,
        /// even if the text holds newlines. For example, text 40 wide with 16-pixel lines and
        /// padding 5 gives a size of 50 x 26.
        /// </summary>
        protected virtual void Resize()
        {
            int width = Font.CalcWidth(text, FontSize, bold, italic);
            int height = Font.GetLineSize(FontSize, bold, italic);
            width += padding.Left + padding.Right;
            height += padding.Top + padding.Bottom;
            SetWidth(width);
            SetHeight(height);
            spriteStr = null;
        }

        /// <summary>
        /// The wrap width in Render comes from the client area, so the cached string is dropped
        /// whenever the size changes.
        /// </summary>
        public override void SetSize(int width, int height)
        {
            //should have no impact on text, so no resize required
            base.SetSize(width, height);
            spriteStr = null;
        }       

        protected override void BeginRender(SpriteBatch batch)
        {
            //only render this widget's texture
            //Use LinearClamp to avoid tearing, effectively looks identical to PointClamp at larger sizes
            SamplerState samp = SamplerState.LinearClamp;
            // Texture sort mode with alpha blending and linear clamped sampling for the glyph
            // textures.
            batch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, samp, null, null);
        }


        protected override void Render(SpriteBatch batch, int x, int y)
        {
            float opacity = Opacity;
            // Disabled labels draw at two thirds of their normal opacity.
            if(IsDisabled)
            {
                opacity *= 0.66f;
            }
            //Measure
            int lineX = 0;
            int lineY = 0;
            if (spriteStr == null)
            {
                // The wrap width is the client width less TextPadding.X when word wrap is on; 0
                // means no wrapping. The string starts at the widget origin and is shifted by
                // alignment below.
                spriteStr = Font.CreateString(text, FontSize, x + textOffset, y, FontColor * opacity, bold, italic,
                    (wordWrap ? (clientArea.Width - TextPadding.X) : 0), 0, true);
            }
            else
            {
                spriteStr.Color = FontColor * opacity;
                spriteStr.X = x + textOffset;
                spriteStr.Y = y;
            }

            //Format horizontally with padding
            if (textAlign.Horizontal == HorizontalAlign.Center)
            {
                int clientWidth = WindowArea.Width - padding.Left - padding.Right;
                int width = spriteStr.Width;
                // Centres within the padded width: window 100, padding 5 and 5, text 40 gives (90
                // - 40) / 2 + 5 = 30.
                lineX = ((clientWidth - width) / 2) + padding.Left;
            }
            else if (textAlign.Horizontal == HorizontalAlign.Right)
            {
                int width = spriteStr.Width;
                // Right-aligns against the right padding: window 100, padding 5, text 40 gives 55.
                lineX = WindowArea.Width - padding.Right - width;
            }
            else
            {
                lineX = padding.Left;
            }

            //Format vertically with padding
            if (textAlign.Vertical == VerticalAlign.Center)
            {
                int clientHeight = WindowArea.Height - padding.Top - padding.Bottom;
                int height = spriteStr.Height;
                // Same centring as horizontal, using heights and top/bottom padding.
                lineY = ((clientHeight - height) / 2) + padding.Top;
            }
            else if (textAlign.Vertical == VerticalAlign.Bottom)
            {
                int height = spriteStr.Height;
                lineY = WindowArea.Height - padding.Bottom - height;
            }
            else
            {
                lineY = padding.Top;
            }
            // Adds the alignment offset and subtracts the scroll View, so scrolled content moves
            // up and left.
            spriteStr.X += (lineX - View.X);
            spriteStr.Y += (lineY - View.Y);
            spriteStr.Draw(batch);

            //Draw border
            if (border)
            {
                // Four one-pixel strips along the window edges. Math.Max keeps the bottom and
                // right strips at the origin for a zero-size window. The border uses Opacity
                // without the disabled reduction.
                batch.Draw(borderTexture, new Rectangle(x, y, windowArea.Width, 1), borderColor * Opacity);
                //top border
                batch.Draw(borderTexture, new Rectangle(x, y, 1, windowArea.Height), borderColor * Opacity);
                //left border
                batch.Draw(borderTexture, new Rectangle(x, y + Math.Max(windowArea.Height - 1, 0), windowArea.Width, 1),
                    borderColor * Opacity);
                //bottom border
                batch.Draw(borderTexture, new Rectangle(x + Math.Max(windowArea.Width - 1, 0), y, 1, windowArea.Height),
                    borderColor * Opacity);
                //right border
            }
        }

        /// <summary>
        /// Returns early when the raw text is unchanged, unless doAlways forces reprocessing, as
        /// the setting properties do after changing a setting.
        /// </summary>
        protected virtual void SetText(string newText, bool doAlways = false)
        {
            if (!doAlways && newText == rawText)
            {
                return;
            }
            spriteStr = null;
            rawText = newText;
            if (StripControlCodes)
            {
                newText = EscapeText(newText);
            }
            text = ProcessText(newText);
            if (autoSize)
            {
                Resize();
            }
        }

        /// <summary>
        /// Doubles each lone '[' and keeps an existing "[[" pair as a single pair. "a[b" becomes
        /// "a[[b", "a[[b" stays the same, and "[[[" becomes "[[[[". Null or empty input is returned
        /// as is.
        /// </summary>
        public static string EscapeText(string text)
        {
            if(text.IsNullOrEmpty())
            {
                return text;
            }
            StringBuilder newString = new StringBuilder(text.Length);
            for (int x = 0; x < text.Length; x++)
            {
                char c = text[x];
                if (c == '[')
                {
                    if (x + 1 < text.Length && text[x + 1] == '[')
                    {
                        //This is already an escaped code, so we'll just skip the double '[';
                        x++;
                    }
                    newString.Append("[[");
                }
                else
                {
                    newString.Append(c);
                }
            }
            return newString.ToString();
        }

        /// <summary>
        /// Builds the display text one character at a time, so it is quadratic in length.
        /// </summary>
        protected virtual string ProcessText(string text)
        {
            if(text.IsNullOrEmpty())
            {
                return text;
            }
            string newString = "";
            foreach (char c in text)
            {
                // A tab becomes tabSize spaces, not padding to the next tab stop: "a\tb" with
                // tabSize 4 gives "a    b".
                if (c == '\t' && !ignoreTab && tabSize > 0)
                {
                    newString = newString.PadRight(newString.Length + tabSize);
                }
                else if (!char.IsControl(c) || ((c == '\n' || c == '\r') && !ignoreNewline))
                {
                    newString += c;
                }
            }
            return newString;
        }

        private void CreateTexture()
        {
            // A single white pixel, stretched and tinted by the colour passed to Draw.
            _borderTexture = new Texture2D(GuiManager.GraphicsDevice, 1, 1);
            Color[] dat = new Color[] { Color.White };
            _borderTexture.SetData<Color>(dat);
        }

        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                this.borderColor = value;
            }
        }

        public bool Border
        {
            get
            {
                return this.border;
            }
            set
            {
                this.border = value;
            }
        }
 
        public static Color DefaultBorderColor = Color.Gray;
        public static Padding DefaultPadding = new Padding(5);
 
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                SetText(value);
            }
        }

        public bool Bold
        {
            get
            {
                return this.bold;
            }
            set
            {
                // Bold changes glyph metrics, so the cached string is dropped and an auto-sized
                // label is re-measured.
                this.bold = value;
                spriteStr = null;
                if(this.autoSize)
                {
                    Resize();
                }
            }
        }

        public bool Italic
        {
            get
            {
                return this.italic;
            }
            set
            {
                this.italic = value;
                spriteStr = null;
                if (this.autoSize)
                {
                    Resize();
                }
            }
        }

        public Padding TextPadding
        {
            get
            {
                return this.padding;
            }
            set
            {
                // Only auto-sized labels re-measure here; Resize also clears the cached string.
                this.padding = value;
                if (this.autoSize)
                {
                    Resize();
                }
            }
        }

        public bool IgnoreTab
        {
            get
            {
                return this.ignoreTab;
            }
            set
            {
                // Returns early when unchanged; otherwise the raw text is reprocessed, because tab
                // handling is applied when text is set.
                if (this.ignoreTab == value)
                {
                    return;
                }
                this.ignoreTab = value;
                SetText(this.rawText, true);
            }
        }

        public bool IgnoreNewline
        {
            get
            {
                return this.ignoreNewline;
            }
            set
            {
                if (this.ignoreNewline == value)
                {
                    return;
                }
                this.ignoreNewline = value;
                SetText(this.rawText, true);
            }
        }

        public bool WordWrap
        {
            get
            {
                return this.wordWrap;
            }
            set
            {
                // Changes only the wrap width given to CreateString, so the widget size is not
                // recalculated even when auto-sizing.
                this.wordWrap = value;
                spriteStr = null;
            }
        }

        public int TabSize
        {
            get
            {
                return this.tabSize;
            }
            set
            {
                if (this.tabSize == value)
                {
                    return;
                }
                this.tabSize = value;
                SetText(this.rawText, true);
            }
        }

        public bool AutoSize
        {
            get
            {
                return this.autoSize;
            }
            set
            {
                this.autoSize = value;
                // Turning auto-size off keeps the current size; turning it on fits the size to the
                // text at once.
                if (this.autoSize)
                {
                    Resize();
                }
            }
        }

        protected Texture2D borderTexture
        {
            get
            {
                // Creates the shared texture on first read.
                if (_borderTexture == null)
                {
                    CreateTexture();
                }
                return _borderTexture;
            }
        }

        public TextAlign TextAlign
        {
            get
            {
                return this.textAlign;
            }
            set
            {
                this.textAlign = value;
            }
        }

        public Point TextSize
        {
            get
            {
                // Uses the cached string's measured size if present; otherwise it measures with
                // the client width as the wrap width, not reduced by padding as in Render.
                if(spriteStr != null)
                {
                    return new Point(spriteStr.Width, spriteStr.Height);
                }
                return Font.CalcDimensions(text, FontSize, bold, italic, (wordWrap ? clientArea.Width : 0));
            }
        }

        public int BorderSize
        {
            get
            {
                // Always 1, matching the one-pixel strips drawn in Render.
                return this.borderSize;
            }
        }

        public bool StripControlCodes
        {
            get
            {
                return this.stripControlCodes;
            }
            set
            {
                // Reprocesses the raw text so escaping is added or removed; the constructor relies
                // on this when its argument differs from the initial true.
                if (this.stripControlCodes == value)
                {
                    return;
                }
                this.stripControlCodes = value;
                SetText(this.rawText, true);
            }
        }
    }
}
