/*
 * Extends a list selector so that when a caller-supplied predicate marks the current value as
 * locked, its label is dimmed and an icon is drawn just right of the centered text. Update
 * computes the locked flag each frame and Render reads it, so Render shows the state from the
 * latest Update.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna;
using System.IO;

namespace MidBoss.GUI
{
    public class LockingListWidget<T> : ListWidget<T>
    {
        public Func<T, bool> IsItemLocked;
        public Galsavel.Framework.Xna.SourceTexture LockIcon;
        public Microsoft.Xna.Framework.Vector2 LockPadding;


        public LockingListWidget(Galsavel.Framework.Xna.ContentManagerEx content, Font font, int x, int y, int width, List<T> options)
            : base(font, x, y, width, options)
        {
            // Takes the 16x16 region starting 16 pixels in from the texture's left edge.
            this.LockIcon = new SourceTexture(content.LoadTexture(Path.Combine("widgets", "star")).Texture, new Microsoft.Xna.Framework.Rectangle(16, 0, 16, 16));
            this.LockPadding = new Microsoft.Xna.Framework.Vector2(0, 1);
        }

        bool locked;

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (IsItemLocked != null)
            {
                locked = IsItemLocked(this.Value);
            }
            else
            {
                // With no predicate set, no item is ever treated as locked.
                locked = false;
            }

            // Multiplying a Color scales every channel, alpha included.
            this.Label.FontColor = locked ? Microsoft.Xna.Framework.Color.White * 0.67f : Microsoft.Xna.Framework.Color.White;

            return base.Update(currentTime);
        }

        protected override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            if (locked == true)
            {
                int textWidth = Label.Font.CalcWidth(Label.Text, Label.FontSize, Bold, Italic);

                if (this.LockIcon != null)
                {
                    // Centered text starts at (Width - textWidth) / 2, so adding textWidth reaches
                    // its right edge: for Width 100 and text 40 wide, x + 70.
                    batch.Draw(LockIcon,
                        new Microsoft.Xna.Framework.Vector2(x + (this.Width - textWidth) / 2 + textWidth, y + (this.Height - this.LockIcon.Height) / 2) + this.LockPadding,
                        Microsoft.Xna.Framework.Color.White * Opacity);
                }
            }
        }
    }
}
