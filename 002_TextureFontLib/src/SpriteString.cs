using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TextureFontLib
{
    /// <summary>
    /// A string laid out in a texture font at a position, wrapped at a maximum width, that can type itself out:
    /// with a speed above 0 it shows that many glyphs per second of the time handed to Draw.
    /// </summary>
    public class SpriteString
    {
        private TextureFont font;
        private string text;
        private int maxWidth;
        private float scale;
        private List<List<TextureFont.PlacedGlyph>> lines;
        private int glyphCount;
        private TimeSpan shownTime;

        public SpriteString(TextureFont font, string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, FontAlign align = FontAlign.Left, float scale = 1f)
        {
            this.font = font;
            this.maxWidth = maxWidth;
            this.scale = scale;
            X = x;
            Y = y;
            Color = color;
            Speed = speed;
            Align = align;
            Visible = true;
            Text = text;
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.lines = this.font.Layout(value, (int)Math.Round(this.maxWidth / this.scale));
                this.glyphCount = 0;
                foreach (List<TextureFont.PlacedGlyph> line in this.lines)
                {
                    this.glyphCount += line.Count;
                }
            }
        }

        public int X { get; set; }

        public int Y { get; set; }

        public Color Color { get; set; }

        public FontAlign Align { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Glyphs shown per second; 0 shows the whole string at once.
        /// </summary>
        public int Speed { get; set; }

        /// <summary>
        /// The time last handed to Draw; the next Draw shows the string for the time after it.
        /// </summary>
        public TimeSpan GameTime { get; set; }

        public int Width
        {
            get { return (int)Math.Round(TextureFont.Width(this.lines) * this.scale); }
        }

        public int Height
        {
            get { return (int)Math.Round(this.font.Height(this.lines) * this.scale); }
        }

        /// <summary>
        /// Whether every glyph is shown.
        /// </summary>
        public bool Done
        {
            get { return ShownGlyphs >= this.glyphCount; }
        }

        private int ShownGlyphs
        {
            get { return Speed > 0 ? (int)Math.Min(this.glyphCount, this.shownTime.Ticks * Speed / TimeSpan.TicksPerSecond) : this.glyphCount; }
        }

        public void Draw(SpriteBatch batch)
        {
            if (Visible)
            {
                this.font.Draw(batch, this.lines, new Vector2(X, Y), Color, this.scale, Align, TextureFont.Width(this.lines), ShownGlyphs);
            }
        }

        public void Draw(SpriteBatch batch, TimeSpan gameTime)
        {
            Draw(batch, gameTime, out _);
        }

        /// <summary>
        /// Shows the string for the time from GameTime to gameTime, then draws it.
        /// drawTime is the part of that time that went into typing out glyphs not yet shown.
        /// </summary>
        public void Draw(SpriteBatch batch, TimeSpan gameTime, out TimeSpan drawTime)
        {
            TimeSpan elapsed = gameTime > GameTime ? gameTime - GameTime : TimeSpan.Zero;
            GameTime = gameTime;
            drawTime = TimeSpan.Zero;
            if (!Done)
            {
                TimeSpan left = TimeSpan.FromTicks((this.glyphCount * TimeSpan.TicksPerSecond + Speed - 1) / Speed) - this.shownTime;
                drawTime = elapsed < left ? elapsed : left;
                this.shownTime += drawTime;
            }
            Draw(batch);
        }
    }
}
