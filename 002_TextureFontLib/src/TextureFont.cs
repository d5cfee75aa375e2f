/*
 * Lays out strings of a texture font as lines of placed glyphs and draws them with a SpriteBatch,
 * using one source rectangle of the texture per glyph. Layout handles color codes, the '[['
 * escape, '\n' and word wrap, and stores each glyph's unscaled x and its index in the text. Width,
 * Height and LineWidth measure a layout, and Draw renders any leading part of it, which
 * SpriteString uses to type text out. CalcWidth, GetClipChar and DrawString lay their text out
 * again on each call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TextureFontLib
{
    /// <summary>
    /// A font drawn from a texture: each character is a glyph rectangle of the texture, placed glyph by glyph.
    /// Strings may hold color control codes (see <see cref="ControlCode"/>) and line breaks.
    /// </summary>
    public class TextureFont : IDisposable
    {
        /// <summary>
        /// A glyph placed on a line: its x position, color (null for the string's own color) and index in the text.
        /// </summary>
        internal struct PlacedGlyph
        {
            public Glyph Glyph;
            public int X;
            public Color? Color;
            public int Index;
        }

        public TextureFont(TextureFontInfo fontInfo, Texture2D texture)
        {
            FontInfo = fontInfo;
            Texture = texture;
        }

        public TextureFontInfo FontInfo { get; private set; }

        public Texture2D Texture { get; set; }

        public Dictionary<char, Glyph> Glyphs
        {
            get { return FontInfo.Glyphs; }
        }

        public int LineSize
        {
            get { return FontInfo.LineSize; }
        }

        /// <summary>
        /// Splits text into lines of placed glyphs, breaking at '\n' and, when maxWidth is above 0,
        /// at the last space before the line would grow wider than maxWidth.
        /// </summary>
        internal List<List<PlacedGlyph>> Layout(string text, int maxWidth)
        {
            List<List<PlacedGlyph>> lines = new List<List<PlacedGlyph>>();
            List<PlacedGlyph> line = new List<PlacedGlyph>();
            lines.Add(line);
            // null means the string's own color; a code stays in effect across line breaks until
            // the next code.
            Color? color = null;
            int x = 0;
            int lastSpace = -1;
            for (int i = 0; text != null && i < text.Length; i++)
            {
                char c = text[i];
                if (c == '[')
                {
                    int length = ControlCode.Parse(text, i, ref color);
                    if (length > 0)
                    {
                        // Skips the rest of the code; the loop's i++ then steps past its last
                        // character.
                        i += length - 1;
                        continue;
                    }
                    // For '[[' the second '[' is skipped and c stays '[', so one '[' glyph is
                    // placed; a '[' that starts neither a code nor an escape is drawn as is.
                    if (i + 1 < text.Length && text[i + 1] == '[')
                    {
                        i++;
                    }
                }
                Glyph glyph;
                if (c == '\n')
                {
                    line = new List<PlacedGlyph>();
                    lines.Add(line);
                    x = 0;
                    lastSpace = -1;
                    continue;
                }
                // Characters the font has no glyph for are dropped and take no space.
                if (!FontInfo.Glyphs.TryGetValue(c, out glyph))
                {
                    continue;
                }
                // x includes HSpace after each placed glyph, so this tests the new glyph's right
                // edge; a line never breaks before its first glyph, so a glyph wider than maxWidth
                // still gets a line.
                if (maxWidth > 0 && line.Count > 0 && x + glyph.Advance > maxWidth)
                {
                    List<PlacedGlyph> next = new List<PlacedGlyph>();
                    // Moves the word after the last space to the new line and drops that space.
                    // With advance 4, HSpace 1 and maxWidth 20, "ab cd" puts c at 15, and d would
                    // end at 24, so the line keeps "ab" and "cd" starts the next line; with no
                    // space, or when c is a space, the break falls at c.
                    if (c != ' ' && lastSpace >= 0)
                    {
                        next.AddRange(line.GetRange(lastSpace + 1, line.Count - lastSpace - 1));
                        line.RemoveRange(lastSpace, line.Count - lastSpace);
                    }
                    line = next;
                    lines.Add(line);
                    lastSpace = -1;
                    x = 0;
                    // Moved glyphs get new x positions from 0, and x ends after them, ready for c.
                    for (int j = 0; j < line.Count; j++)
                    {
                        PlacedGlyph moved = line[j];
                        moved.X = x;
                        line[j] = moved;
                        x += moved.Glyph.Advance + FontInfo.HSpace;
                    }
                    // A space that causes a break is dropped rather than starting the new line.
                    if (c == ' ')
                    {
                        continue;
                    }
                }
                if (c == ' ')
                {
                    lastSpace = line.Count;
                }
                line.Add(new PlacedGlyph { Glyph = glyph, X = x, Color = color, Index = i });
                x += glyph.Advance + FontInfo.HSpace;
            }
            return lines;
        }

        internal static int LineWidth(List<PlacedGlyph> line)
        {
            if (line.Count == 0)
            {
                return 0;
            }
            PlacedGlyph last = line[line.Count - 1];
            // The last glyph's right edge, without trailing HSpace.
            return last.X + last.Glyph.Advance;
        }

        internal static int Width(List<List<PlacedGlyph>> lines)
        {
            int width = 0;
            foreach (List<PlacedGlyph> line in lines)
            {
                width = Math.Max(width, LineWidth(line));
            }
            return width;
        }

        internal int Height(List<List<PlacedGlyph>> lines)
        {
            // Gaps come only between lines: 3 lines with LineSize 10 and VSpace 2 give 34.
            return lines.Count * FontInfo.LineSize + (lines.Count - 1) * FontInfo.VSpace;
        }

        /// <summary>
        /// Draws the first count glyphs of the laid out lines, each line aligned within width.
        /// </summary>
        internal void Draw(SpriteBatch batch, List<List<PlacedGlyph>> lines, Vector2 position, Color color, float scale, FontAlign align, int width, int count)
        {
            float alpha = color.A / 255f;
            // count is shared by all lines and drops by one per glyph, so drawing stops after the
            // first count glyphs of the text.
            for (int l = 0; l < lines.Count && count > 0; l++)
            {
                List<PlacedGlyph> line = lines[l];
                int lineX = 0;
                if (align == FontAlign.Center)
                {
                    // Integer halving: a width of 11 and a line width of 6 give lineX 2.
                    lineX = (width - LineWidth(line)) / 2;
                }
                else if (align == FontAlign.Right)
                {
                    lineX = width - LineWidth(line);
                }
                // Font offsets and spacing are unscaled units, multiplied by scale and then added
                // to the position.
                float y = position.Y + (l * (FontInfo.LineSize + FontInfo.VSpace) + FontInfo.YOffset) * scale;
                for (int i = 0; i < line.Count && count > 0; i++, count--)
                {
                    PlacedGlyph placed = line[i];
                    Glyph glyph = placed.Glyph;
                    // Glyphs with their own color are drawn in white so the texture's colors show,
                    // and coded colors are faded the same way by the string's alpha; other glyphs
                    // use color as given.
                    Color tint = glyph.HasOwnColor ? Color.White * alpha : (placed.Color.HasValue ? placed.Color.Value * alpha : color);
                    Vector2 pos = new Vector2(position.X + (lineX + placed.X + FontInfo.XOffset) * scale, y);
                    batch.Draw(Texture, pos, new Rectangle(glyph.X, glyph.Y, glyph.Width, glyph.Height), tint, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// The width of the widest line of text, wrapped at maxWidth when it is above 0.
        /// </summary>
        public int CalcWidth(string text, int maxWidth = 0)
        {
            return Width(Layout(text, maxWidth));
        }

        /// <summary>
        /// The index of the last character of text that still fits within maxWidth on one line
        /// (text.Length - 1 when all of it fits).
        /// </summary>
        public int GetClipChar(string text, int maxWidth)
        {
            foreach (List<PlacedGlyph> line in Layout(text, 0))
            {
                foreach (PlacedGlyph placed in line)
                {
                    // Without wrap, lines break only at '\n' and x restarts at 0 on each line;
                    // with advance 4, HSpace 1 and maxWidth 12, "abcd" stops at c (10 + 4 > 12)
                    // and returns 1.
                    if (placed.X + placed.Glyph.Advance > maxWidth)
                    {
                        return placed.Index - 1;
                    }
                }
            }
            return text.Length - 1;
        }

        public SpriteString CreateString(string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
        {
            return new SpriteString(this, text, x, y, color, maxWidth, speed, FontAlign.Left, scale) { Visible = visible };
        }

        public void DrawString(SpriteBatch batch, string text, Vector2 position, Color color)
        {
            List<List<PlacedGlyph>> lines = Layout(text, 0);
            // int.MaxValue draws every glyph; with left alignment, the width moves no line.
            Draw(batch, lines, position, color, 1f, FontAlign.Left, Width(lines), int.MaxValue);
        }

        public void Dispose()
        {
            if (Texture != null)
            {
                Texture.Dispose();
            }
            Texture = null;
        }
    }
}
