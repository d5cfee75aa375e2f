/*
 * Draws a character portrait inside a framed box. The background image comes first, then the
 * target's portrait passes through a masking shader so it stays within the background's shape, and
 * the frame goes on top. Render expects the sprite batch to be open on entry. It ends and restarts
 * the batch around the masked draw and leaves it open again when it returns. The public properties
 * are plain accessors read during rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    public class Portrait : ImageWidget
    {
        private Vector2 contentOffset;
        private Color frameColor = Color.White;
        private float contentsOpacity = 1;

        private Entities.IEntity target;
        protected SourceTexture frame;
        private Effect mask;
        private bool mirrored;

        public Portrait(SourceTexture background, SourceTexture frame, Effect mask, int x, int y) :
            base(background, x, y)
        {
            this.frame = frame;
            this.mask = mask;
            this.ClickThrough = true;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            // Ending the batch flushes the background before the shader-based batch starts,
            // because an effect can only be attached at Begin.
            batch.End();

            var portrait = (target != null && target.Sprite != null) ? target.Sprite.Portrait : null;
            if (portrait != null)
            {
                // The portrait is centred horizontally in the frame and nudged by ContentOffset.
                // For example, with a frame 64 wide and a portrait 48 wide the draw is shifted 8
                // to the right. The mask offset is the same shift negated, moved into the
                // portrait's source rectangle within its texture.
                Vector2 portraitOffset = new Vector2((frame.Width - portrait.Width) / 2, 0) + contentOffset;
                Vector2 maskOffset = new Vector2((portrait.Width - frame.Width) / 2, 0) - contentOffset;
                maskOffset.X += portrait.Source.X;
                maskOffset.Y += portrait.Source.Y;

                // Binds the background texture to sampler slot 2 so the mask effect can sample it
                // alongside the portrait. The slot is cleared again after drawing.
                GuiManager.GraphicsDevice.Textures[2] = texture.Texture;
                // MaskScale is the ratio of the portrait's whole texture to the background
                // texture. MaskOffset divides by the portrait texture size to give 0–1 texture
                // coordinates.
                mask.Parameters["MaskScale"].SetValue(new Vector2((float)portrait.Texture.Width / texture.Texture.Width,
                    (float)portrait.Texture.Height / texture.Texture.Height));
                mask.Parameters["MaskOffset"].SetValue(maskOffset / new Vector2(portrait.Texture.Width, portrait.Texture.Height));

                batch.Begin(SpriteSortMode.Immediate, null, SamplerState.LinearClamp, null, null, mask);
                mask.CurrentTechnique.Passes[0].Apply();

                Color color = target.Color;
                // Alpha replaces the target colour's own alpha and is scaled twice. With
                // ContentsOpacity 0.5 and Opacity 0.5, the first cast gives 127 and the second
                // gives 63.
                color.A = (byte)(contentsOpacity * 255);
                color.A = (byte)(color.A * this.Opacity);

                if (mirrored)
                {
                    batch.Draw(portrait, new Vector2(x, y) + portraitOffset, color, SpriteEffects.FlipHorizontally);
                }
                else
                {
                    batch.Draw(portrait, new Vector2(x, y) + portraitOffset, color);
                }

                batch.End();

                GuiManager.GraphicsDevice.Textures[2] = null;
            }

            // Restarts a normal alpha-blended batch for the frame and leaves it open, matching the
            // state Render received.
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            batch.Draw(frame, new Vector2(x, y), frameColor * this.Opacity);
        }

        public Entities.IEntity Target
        {
            get { return target; }
            set { target = value; }
        }

        public Vector2 ContentOffset
        {
            get { return contentOffset; }
            set { contentOffset = value; }
        }

        public bool Mirrored
        {
            get { return mirrored; }
            set { mirrored = value; }
        }

        public Color FrameColor
        {
            get { return frameColor; }
            set { frameColor = value; }
        }

        public Color BackgroundColor
        {
            get { return this.Color; }
            set { this.Color = value; }
        }

        public float ContentsOpacity
        {
            get { return contentsOpacity; }
            set { contentsOpacity = value; }
        }
    }
}
