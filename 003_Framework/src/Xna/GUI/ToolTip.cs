/*
 * Holds the content and look of a tooltip as mutable properties that share one dirty flag. Each
 * setter raises the flag only when its new value differs from the stored one. The flag then stays
 * raised until IsDirty is set to false, which ToolTipWidget does after it rebuilds its labels. The
 * four bold and italic booleans edit bits of Style and write through the Style setter, so they
 * raise the flag the same way. Clone and CopyTo carry the dirty state across, so the copy matches
 * the source.
 */
using System;
using Galsavel.Framework.BitOps;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.GUI
{
    public class ToolTip : ICloneable
    {
        /// <summary>
        /// Every argument is stored through its property setter, so any value that differs from the
        /// zeroed field raises the dirty flag. A new instance therefore usually starts dirty. A
        /// null color becomes black and a null padding becomes Padding(8). A fontSize of 0 takes
        /// the font's DefaultSize, or 0 when the font is null.
        /// </summary>
        public ToolTip(Font font, string text, ToolTipStyle style, int maxWidth, TimeSpan delay, string title = null, Color? color = null,
                       float opacity = 0.66f, float fontSize = 0, Padding? padding = null, bool fadeIn = true)
        {
            Font = font;
            Text = text;
            Title = title;
            Style = style;
            if (color.HasValue)
            {
                Color = color.Value;
            }
            else
            {
                Color = Color.Black;
            }
            Opacity = opacity;
            MaxWidth = maxWidth;
            if (fontSize != 0)
            {
                FontSize = fontSize;
            }
            else
            {
                FontSize = font?.DefaultSize ?? 0;
            }
            if (padding.HasValue)
            {
                Padding = padding.Value;
            }
            else
            {
                Padding = new Padding(8);
            }
            Delay = delay;
            FadeIn = fadeIn;
        }

        private string title;
        private string text;
        private ToolTipStyle style;
        private Font font;
        private Color color;
        private float opacity;
        private int maxWidth;
        private float fontSize;
        private Padding padding;
        private TimeSpan delay;
        private bool dirty;
        private bool fadeIn = true;

        /// <summary>
        /// IsDirty is copied last because every assignment above can raise the target's dirty flag.
        /// Writing it last leaves the target's flag equal to the source's.
        /// </summary>
        public void CopyTo(ToolTip b)
        {
            b.Font = Font;
            b.Text = Text;
            b.Style = Style;
            b.MaxWidth = MaxWidth;
            b.Delay = Delay;
            b.Title = Title;
            b.Color = Color;
            b.Opacity = Opacity;
            b.FontSize = FontSize;
            b.Padding = Padding;
            b.FadeIn = FadeIn;
            b.IsDirty = IsDirty;
        }

        public ToolTip Clone()
        {
            // The initializer overwrites the dirty flag that the constructor's assignments raised,
            // so the clone reports the same state as the source. A FontSize of 0 is passed through
            // as 0, and the constructor then replaces it with the font's DefaultSize.
            return new ToolTip(Font, Text, Style, MaxWidth, Delay, Title, Color, Opacity, FontSize, Padding, FadeIn)
                {IsDirty = IsDirty};
        }
        object ICloneable.Clone() { return Clone(); }

        public static ToolTipStyle DefaultStyle
        {
            get { return ToolTipStyle.TitleBold; }
        }

        /// <summary>
        /// The setter reads Style, sets or clears one bit and writes the result back through Style.
        /// The flag is raised only if the bit changed. Example: with Style TitleBold|TextItalic,
        /// assigning false gives TextItalic and raises the flag; assigning true again while the bit
        /// is already set leaves Style and the flag unchanged.
        /// </summary>
        public bool TitleBold
        {
            get { return Style.HasFlag(ToolTipStyle.TitleBold); }
            set
            {
                uint data = (uint) Style;
                if (value)
                {
                    BitMask.Set(ref data, (uint) ToolTipStyle.TitleBold);
                }
                else
                {
                    BitMask.Unset(ref data, (uint) ToolTipStyle.TitleBold);
                }
                Style = (ToolTipStyle) data;
            }
        }
        /// <summary>
        /// Same read-modify-write on Style as TitleBold, using the TitleItalic bit.
        /// </summary>
        public bool TitleItalic
        {
            get { return Style.HasFlag(ToolTipStyle.TitleItalic); }
            set
            {
                uint data = (uint) Style;
                if (value)
                {
                    BitMask.Set(ref data, (uint) ToolTipStyle.TitleItalic);
                }
                else
                {
                    BitMask.Unset(ref data, (uint) ToolTipStyle.TitleItalic);
                }
                Style = (ToolTipStyle) data;
            }
        }
        /// <summary>
        /// Same pattern as TitleBold, using the TextBold bit.
        /// </summary>
        public bool TextBold
        {
            get { return Style.HasFlag(ToolTipStyle.TextBold); }
            set
            {
                uint data = (uint) Style;
                if (value)
                {
                    BitMask.Set(ref data, (uint) ToolTipStyle.TextBold);
                }
                else
                {
                    BitMask.Unset(ref data, (uint) ToolTipStyle.TextBold);
                }
                Style = (ToolTipStyle) data;
            }
        }
        /// <summary>
        /// Same pattern as TitleBold, using the TextItalic bit.
        /// </summary>
        public bool TextItalic
        {
            get { return Style.HasFlag(ToolTipStyle.TextItalic); }
            set
            {
                uint data = (uint) Style;
                if (value)
                {
                    BitMask.Set(ref data, (uint) ToolTipStyle.TextItalic);
                }
                else
                {
                    BitMask.Unset(ref data, (uint) ToolTipStyle.TextItalic);
                }
                Style = (ToolTipStyle) data;
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                // The OR keeps the flag raised once it is set, even if a later assignment restores
                // the old value; only the IsDirty setter lowers it.
                dirty = dirty || title != value;
                title = value;
            }
        }
        public string Text
        {
            get { return text; }
            set
            {
                dirty = dirty || text != value;
                text = value;
            }
        }
        public ToolTipStyle Style
        {
            get { return style; }
            set
            {
                dirty = dirty || style != value;
                style = value;
            }
        }
        public Font Font
        {
            get { return font; }
            set
            {
                // Compares references, so assigning a different Font instance raises the flag even
                // when it is equal to the current one.
                dirty = dirty || !ReferenceEquals(font, value);
                font = value;
            }
        }
        public Color Color
        {
            get { return color; }
            set
            {
                dirty = dirty || color != value;
                color = value;
            }
        }
        public float Opacity
        {
            get { return opacity; }
            set
            {
                // Exact float comparison, so any change in value, however small, raises the flag.
                dirty = dirty || opacity != value;
                opacity = value;
            }
        }
        public int MaxWidth
        {
            get { return maxWidth; }
            set
            {
                dirty = dirty || maxWidth != value;
                maxWidth = value;
            }
        }
        public float FontSize
        {
            get { return fontSize; }
            set
            {
                dirty = dirty || fontSize != value;
                fontSize = value;
            }
        }
        public Padding Padding
        {
            get { return padding; }
            set
            {
                // Uses Padding's inequality operator to decide whether the value changed.
                dirty = dirty || padding != value;
                padding = value;
            }
        }
        public TimeSpan Delay
        {
            get { return delay; }
            set
            {
                dirty = dirty || delay != value;
                delay = value;
            }
        }
        public bool FadeIn
        {
            get { return fadeIn; }
            set
            {
                dirty = dirty || fadeIn != value;
                fadeIn = value;
            }
        }
        /// <summary>
        /// The setter is the only way to lower the flag. It bypasses change detection, so it can
        /// also raise the flag to force a rebuild.
        /// </summary>
        public bool IsDirty
        {
            get { return dirty; }
            set { dirty = value; }
        }
    }
}
