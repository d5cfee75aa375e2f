using System;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Widget that can be dragged outside its bounds to resize its parent widget.
    /// </summary>
    public class SizeWidget : ImageWidget
    {
        /// <summary>
        /// Default resize grip used if no texture is provided to SizeWidget.
        /// </summary>
        private static SourceTexture sizerDefaultTexture;

        /// <summary>
        /// Whether this widget needs to generate its default texture (if texture is null).
        /// </summary>
        private bool nullTexture;

        /// <summary>
        /// Loads, or generates (if null), the default resize grip, which is a series of thin diagonal lines.
        /// </summary>
        private SourceTexture GetDefaultTexture()
        {
            if (sizerDefaultTexture != null)
                return sizerDefaultTexture;
            
            Texture2D tex = new Texture2D(GuiManager.GraphicsDevice, 16, 16);
            Color[] colors = new Color[16 * 16];
            Color lineColor = new Color(128, 128, 128);
            Color emptyColor = Color.Black * 0f;
            for (int y = 0; y < 16; y++)
            {
                bool flip = false;
                for (int x = 0; x < 16; x++)
                {
                    if (x + y >= 15 && (x - y) % 2 != 0)
                    {
                        flip = !flip;
                    }
                    if ((flip && x + y >= 15) || x == 15 || y == 15)
                    {
                        colors[y * 16 + x] = lineColor * 0.5f;
                    }
                    else
                    {
                        colors[y * 16 + x] = emptyColor;
                    }
                }
            }
            tex.SetData(colors);

            sizerDefaultTexture = new SourceTexture(tex);

            return sizerDefaultTexture;
        }

        /// <summary>
        /// Creates a new SizeWidget at the specified location.
        /// </summary>
        /// <param name="x">The horizontal offset of the new widget.</param>
        /// <param name="y">The vertical offset of the new widget.</param>
        /// <param name="texture">The texture to display.</param>
        public SizeWidget(int x, int y, SourceTexture texture = null)
            : this("", x, y, texture)
        { }

        /// <summary>
        /// Creates a new SizeWidget at the specified location.
        /// </summary>
        /// <param name="name">The name of this widget.</param>
        /// <param name="x">The horizontal offset of the new widget.</param>
        /// <param name="y">The vertical offset of the new widget.</param>
        /// <param name="texture">The texture to display.</param>
        public SizeWidget(string name, int x, int y, SourceTexture texture = null)
            : base(name, texture, x, y, texture != null ? texture.Width : 16, texture != null ? texture.Height : 16)
        {
            this.draggable = true;
            if (texture == null)
                nullTexture = true;
        }

        /// <summary>
        /// Resizes this widget's parent.
        /// </summary>
        /// <param name="x">The new horizontal coordinate of this widget.</param>
        /// <param name="y">The new vertical coordinate of this widget.</param>
        /// <param name="alphaX">The amount of mouse movement in the horizontal direction.
        /// May be negative.</param>
        /// <param name="alphaY">The amount of mouse movement in the vertical direction.
        /// May be negative.</param>
        /// <param name="leftButton">Whether the left mouse button is still being pressed.</param>
        /// <param name="middleButton">Whether the middle mouse button is still being pressed.</param>
        /// <param name="rightButton">Whether the right mouse button is still being pressed.</param>
        protected internal override void Drag(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
        {
            base.Drag(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
            Widget p = Parent;
            if (p != null && !p.Locked)
            {
                int padx = p.Width - Width - this.X;
                int pady = p.Height - Height - this.Y;
                int w = p.Width + alphaX;
                int h = p.Height + alphaY;
                if (w < this.Width + (padx * 2))
                    w = this.Width + (padx * 2);
                if (h < this.Height + (pady * 2))
                    h = this.Height + (pady * 2);
                p.SetSize(w, h);
            }
        }

        /// <see cref="Widget.SetParent(Widget)" />
        public override void SetParent(Widget parent)
        {
            base.SetParent(parent);
            if (parent != null)
            {
                parent.OnResize += Parent_OnResize;
            }
        }

        /// <summary>
        /// Readjusts the position of this widget if the parent has been resized.
        /// </summary>
        private void Parent_OnResize(Widget source, Point size, Point lastSize)
        {
            int xOffset = lastSize.X - X;
            int yOffset = lastSize.Y - Y;
            SetPosition(size.X - xOffset, size.Y - yOffset);
        }

        /// <see cref="Widget.Update(TimeSpan)" />
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (nullTexture)
            {
                if (this.texture == null)
                    this.texture = GetDefaultTexture();
                nullTexture = false;
            }
            return base.Update(currentTime);
        }
    }
}
