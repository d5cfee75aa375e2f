/*
 * Restricts a textured draw to an angular wedge around a center point by feeding a shader the
 * wedge's center, its bisector direction, its half-width and the source texture's aspect ratio.
 * SetAngle, SetCenter and Center only store values and raise a dirty flag. SetParameters, which
 * the Effect2D base calls on every apply, uploads them, so a change shows up on the next draw that
 * uses this effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Galsavel.Framework.Xna
{
    public class AngledCrop : Effect2D
    {
        private Vector2 center;
        private Vector2 angleVec;
        private float angleSize;
        private int width;
        private int height;
        /// <summary>
        /// Starts true so the first apply uploads all three wedge parameters even if nothing was
        /// set.
        /// </summary>
        private bool dirty = true;

        public AngledCrop(GameMode mode, string effectName = null)
            : this(mode.Content, effectName)
        {
        }

        public AngledCrop(Game game, string effectName = null)
            : this(game.Content, effectName)
        {
        }

        /// <summary>
        /// With no effect name given, "shaders/AngledCrop" is used when it exists, otherwise
        /// "AngledCrop" is loaded.
        /// </summary>
        public AngledCrop(ContentManager content, string effectName = null)
            : this
            (
                !effectName.IsNullOrEmpty() ? content.LoadEffect(effectName) :
                content.Exists<Effect>("shaders/AngledCrop") ? content.LoadEffect("shaders/AngledCrop") :
                content.LoadEffect("AngledCrop")
            )
        {
        }

        public AngledCrop(Effect effect)
            : base(effect, setMatrixTransform: true)
        {
            // The default center is the middle of the texture in texture coordinates.
            this.center = new Vector2(0.5f, 0.5f);
        }

        public void SetAngle(float startAngle, float angleSize)
        {
            // The shader gets the wedge's bisector: startAngle 0 and angleSize π/2 give angle π/4,
            // vector (0.707, -0.707) and HalfAngleSize π/4. The sine is negated because y grows
            // downward, so positive angles turn counterclockwise on screen.
            float angle = startAngle + angleSize / 2;
            Vector2 iangleVec = new Vector2((float) Math.Cos(angle), -(float) Math.Sin(angle));
            if (this.angleVec != iangleVec || this.angleSize != angleSize)
            {
                this.dirty = true;
                this.angleSize = angleSize;
                this.angleVec = iangleVec;
            }
        }

        public void SetCenter(SourceTexture texture, Vector2 center)
        {
            // Converts a point relative to the source rectangle into coordinates over the whole
            // texture: source (64, 0, 64, 64) on a 256×64 texture with center (0.5, 0.5) gives
            // (96, 32) / (256, 64) = (0.375, 0.5).
            Vector2 v = new Vector2(texture.Source.X + texture.Source.Width * center.X, texture.Source.Y + texture.Source.Height * center.Y);
            this.Center = v / new Vector2(texture.Texture.Width, texture.Texture.Height);
        }

        public Vector2 Center
        {
            get { return this.center; }
            set { this.center = value; this.dirty = true; }
        }

        protected override void SetParameters()
        {
            base.SetParameters();

            if (this.dirty)
            {
                this.dirty = false;
                this.Parameters["Center"].SetValue(center);
                this.Parameters["AngleVector"].SetValue(angleVec);
                this.Parameters["HalfAngleSize"].SetValue(angleSize / 2f);
            }

            // Reads the texture in slot 0. Width and height start at 0, so the first apply always
            // sends AspectRatio, and after that it is resent only when the texture size changes; a
            // 1280×720 texture gives (1.778, 1).
            Texture2D texture = (Texture2D) this.GraphicsDevice.Textures[0];

            if (texture.Width != this.width || texture.Height != this.height)
            {
                this.Parameters["AspectRatio"].SetValue(new Vector2(texture.Width / (float) texture.Height, 1));
                this.width = texture.Width;
                this.height = texture.Height;
            }
        }
    }
}
