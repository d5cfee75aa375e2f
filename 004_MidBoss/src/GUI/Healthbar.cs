/*
 * Draws a framed bar whose fill width follows a current/maximum pair, fetched on each Update from
 * a GetBarValue delegate, with a centered "current/max" label. Render stacks the fill, two
 * drifting cloud passes, a shader-driven shine, and then the frame, end caps and optional
 * separators. It restarts the sprite batch between layers to change the sampler, blend state and
 * effect. Update stores the frame time that Render uses to animate the clouds.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI.Widgets;


namespace MidBoss.GUI
{
    public class Healthbar : Widget
    {
        Color color;
        SourceTexture barFill;
        SourceTexture barShine;
        SourceTexture barFrame;
        SourceTexture barLeftCap;
        SourceTexture barRightCap;
        SourceTexture barSeperator;
        SourceTexture clouds;

        int offsetX;
        int offsetY;

        bool showSeperators;

        Effect shineEffect;
        TimeSpan now;

        Label label;
        GetBarValue getVal;

        int maxValue;
        int curValue;

        public Healthbar(Font font, float fontSize, Color color,
            int x, int y, int width, 
            Effect shineEffect,
            SourceTexture clouds, SourceTexture bar,
            SourceTexture shine, 
            SourceTexture frame, SourceTexture leftCap, SourceTexture rightCap,
            SourceTexture seperator = null, bool showSeperators = true,
            double offsetX = 0.0, double offsetY = 0.0)
            : base(x, y, width, frame.Height)
        {
            this.color = color;
            this.barFill = bar;
            this.barShine = shine;
            this.barFrame = frame;
            this.barLeftCap = leftCap;
            this.barRightCap = rightCap;
            this.barSeperator = seperator;
            this.showSeperators = showSeperators;
            this.shineEffect = shineEffect;
            this.clouds = clouds;

            // The label sits a third of the way down the bar and is one text line high.
            label = new Label("?/?",
                font, fontSize,
                0, (Height / 3),
                this.Width, font.GetLineSize(fontSize, true, false),
                Padding.Zero, false, true, false, false, false);
            label.TextAlign = TextAlign.Center;
            label.ClickThrough = true;
            this.AddChild(label);

            // Offsets are given as fractions of the cloud texture's size, so 0.5 on a 256 px wide
            // texture starts the clouds 128 px in.
            this.offsetX = Calc.Floor(this.clouds.Width * offsetX);
            this.offsetY = Calc.Floor(this.clouds.Height * offsetY);

            ClickThrough = true;
        }


        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            this.now = currentTime;

            if (getVal != null)
            {
                var data = getVal();
                // Key is read as the current value and Value as the maximum.
                this.label.Text = data.Key + "/" + data.Value;
                this.curValue = data.Key;
                this.maxValue = data.Value;
            }
            else
            {
                this.label.Text = "?/?";
                // Without a source the bar is drawn full, since 1/1 fills the whole width.
                this.maxValue = 1;
                this.curValue = 1;
            }

            return base.Update(currentTime);
        }
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Fill width is the ratio scaled to the width inside the 1 px borders. For example, 30
            // of 120 on a 202 px bar gives round(0.25 * 200) = 50.
            int w = Calc.Round(curValue * 1.0 / maxValue * (windowArea.Width - 2));

            Rectangle barRect = new Rectangle(
                        x, y,
                        windowArea.Width, windowArea.Height);

            // Red bar generation
            batch.Draw(barFill, 
                new Rectangle(barRect.X + 1, barRect.Y, w, windowArea.Height),
                color * Opacity );
            batch.End();
            // LinearWrap lets the cloud source rectangle run past the texture's edges and tile.
            batch.Begin(SpriteSortMode.Immediate, null, SamplerState.LinearWrap, null, null);

            // Clouds
            Vector2 position = new Vector2(
                offsetX + (float)now.TotalSeconds * 1f ,
                offsetY + (float)System.Math.Sin(now.TotalSeconds / 7) * windowArea.Height);
            // The two cloud layers drift in opposite horizontal directions and bob vertically on
            // sine and cosine. Multiplying by 4 scales both the drift and the starting offset.
            position *= 4;

            // The integer part of the position picks the source texels, and the fractional part is
            // subtracted from the destination, which gives sub-pixel movement. The clouds cover
            // only the filled width w, and their alpha swings between 0.5 and 1.0.
            batch.Draw(clouds,
                new Vector2(x + 1 - (position.X % 1), y + 1 - (position.Y % 1)),
                new Rectangle(
                    ((int)position.X % clouds.Width),
                        (int)position.Y,
                    w, windowArea.Height - 2),
                Color.White * (float)(System.Math.Sin(now.TotalSeconds / 11.34523) / 4 + 0.75),
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0);

            position = new Vector2(
                offsetX + (float)now.TotalSeconds * -1f,
                offsetY + (float)System.Math.Cos(now.TotalSeconds / 7) * windowArea.Height);
            position *= 4;

            batch.Draw(clouds,
                new Vector2(x + 1 - (position.X % 1), y + 1 - (position.Y % 1)),
                new Rectangle(
                    ((int)position.X % clouds.Width), 
                        (int)position.Y,
                    w, windowArea.Height - 2),
                Color.White * (float)(System.Math.Cos(now.TotalSeconds / 12.12423) / 4 + 0.75),
                0,
                Vector2.Zero,
                1,
                SpriteEffects.None,
                0);

            // Shine
            batch.End();
            // The shine pass goes through shineEffect with non-premultiplied blending, and its
            // color does not include Opacity.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, shineEffect);
            Vector4 shineColor = Color.White.ToVector4();
            batch.Draw(barShine, barRect, new Color(shineColor));
            
           
            batch.End();

            // Frame, caps and separators are drawn in a fresh batch, which is still open when
            // Render returns.
            batch.Begin(SpriteSortMode.Immediate, null);


            // Display bar's texture frame
            batch.Draw(barFrame, barRect, Color.White * Opacity);

            // Caps
            batch.Draw(barLeftCap, new Vector2(x, y), Color.White * Opacity);
            // The right cap is set flush with the bar's right edge.
            batch.Draw(barRightCap, new Vector2(x + windowArea.Width - barRightCap.Width, y),
                Color.White * Opacity);

            if (barSeperator != null && showSeperators)
            {
                float i; float round;
                // Separators stand at each tenth of the width, centered on the mark. A 200 px bar
                // puts them at 20, 40 and so on, below 200.
                for (i = windowArea.Width / 10f; i < windowArea.Width; 
                    i+= windowArea.Width / 10f)
                {
                    round = Calc.Round(i);
                    batch.Draw(barSeperator,
                            new Vector2(x + round - (barSeperator.Width / 2), y),
                            Color.White * Opacity);
                }
            }
        }

        public GetBarValue GetValue
        {
            get
            {
                return getVal;
            }
            set
            {
                getVal = value;
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }
    }
}
