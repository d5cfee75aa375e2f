using System;
using Galsavel.Framework.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{

    /// <summary>
    /// Represents an ImageWidget that can be clicked to produce scrolling.
    /// </summary>
    public class ScrollButton : ImageWidget
    {
        /// <summary>
        /// The direction this button will scroll.
        /// </summary>
        private ScrollButtonFacing facing;

        /// <summary>
        /// The lowest opacity this button will have.
        /// </summary>
        protected float lowOpacity = 0.165f;

        /// <summary>
        /// A medium opacity level for this button.
        /// </summary>
        protected float midOpacity  = 0.33f;

        /// <summary>
        /// The highest opacity this button will have.
        /// </summary>
        protected float highOpacity = 0.5f;

        /// <summary>
        /// Creates a new ScrollButton that uses the specified texture.
        /// </summary>
        /// <param name="texture">The texture this button will use.</param>
        /// <param name="x">The initial x position of this button.</param>
        /// <param name="y">The initial y position of this button.</param>
        /// <param name="facing">The direction this button will scroll.</param>
        public ScrollButton(SourceTexture texture, int x, int y, ScrollButtonFacing facing = ScrollButtonFacing.Up) : base(texture, x, y)
        {
            Init(facing);
            FadeDuration = TimeSpan.FromSeconds(0.15);
        }

        /// <summary>
        /// Creates a copy of a ScrollButton.
        /// </summary>
        /// <param name="cloneSource">The ScrollButton to copy.</param>
        public ScrollButton(ScrollButton cloneSource) : base(cloneSource.texture, cloneSource.windowArea)
        {
            Init(cloneSource.facing);
        }

        /// <summary>
        /// Initalizes this button's values.
        /// </summary>
        private void Init(ScrollButtonFacing facing)
        {
            SetOpacity(midOpacity, false);
            this.facing = facing;
        }

        /// <see cref="Widget.MouseOver(Int32, Int32)"/>
        protected override void MouseOver(int x, int y)
        {
            base.MouseOver(x, y);
            SetOpacity(highOpacity, true);
        }

        /// <see cref="Widget.MouseOut(Int32, Int32)"/>
        protected override void MouseOut(int x, int y)
        {
            base.MouseOut(x, y);
            SetOpacity(midOpacity, true);
        }

        /// <see cref="Widget.MouseDown(Int32, Int32, MouseButton)"/>
        protected override void MouseDown(int x, int y, MouseButton button)
        {
            base.MouseDown(x, y, button);
            SetOpacity(1f, false);
        }

        /// <see cref="Widget.MouseUp(Int32, Int32, MouseButton)"/>
        protected override void MouseUp(int x, int y, MouseButton button)
        {
            base.MouseUp(x, y, button);
            SetOpacity(highOpacity, true);
        }

        /// <summary>
        /// Calls all Disabled event handlers for this widget.
        /// </summary>
        protected override void Disabled()
        {
            base.Disabled();
            SetOpacity(lowOpacity, true);
        }

        /// <summary>
        /// Calls all Enabled event handlers for this widget.
        /// </summary>
        protected override void Enabled()
        {
            base.Enabled();
            SetOpacity(midOpacity, true);
        }

        /// <see cref="Widget.Render(SpriteBatch, Int32, Int32)" />
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            float rotation = 0f;
            switch (facing)
            {
                case ScrollButtonFacing.Down:
                    rotation = (float)Math.PI;
                    break;
                case ScrollButtonFacing.Right:
                    rotation = (float)Math.PI / 2f;
                    break;
                case ScrollButtonFacing.Left:
                    rotation = (float)Math.PI * 1.5f;
                    break;
            }
            if (texture != null)
            {
                batch.Draw(texture, new Vector2(x + texture.Width/2f, y + texture.Height/2f), null, Color.White * Opacity,
                    rotation, new Vector2(texture.Width/2f, texture.Height/2f), 1f, SpriteEffects.None, 0f);
            }
        }
    }

}
