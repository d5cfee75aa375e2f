using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Lets a SpriteBatch begin with only an effect, and draw a <see cref="SourceTexture"/> the way it draws a Texture2D.
    /// </summary>
    public static class SpriteBatchExtensions
    {
        public static void Begin(this SpriteBatch batch, SpriteSortMode sortMode, Effect effect)
        {
            batch.Begin(sortMode, null, null, null, null, effect);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Color color)
        {
            texture.Draw(batch, position, color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Color color, SpriteEffects effects)
        {
            texture.Draw(batch, position, null, color, 0f, Vector2.Zero, 1f, effects, 0f);
        }

        /// <summary>
        /// Draws at the given layer depth, for batches sorted by depth.
        /// </summary>
        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Color color, float z)
        {
            texture.Draw(batch, position, null, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, z);
        }

        /// <summary>
        /// Draws a texture at its own size, centred on the position along the axes the options name.
        /// </summary>
        public static void DrawCentered(this SpriteBatch batch, CenterOptions options, SourceTexture texture, Vector2 position, Color color)
        {
            DrawCentered(batch, options, texture, new Rectangle((int)position.X, (int)position.Y, 0, 0), color);
        }

        /// <summary>
        /// Draws a texture at its own size, centred in the rectangle along the axes the options name and at
        /// its left or top edge along the other.
        /// </summary>
        public static void DrawCentered(this SpriteBatch batch, CenterOptions options, SourceTexture texture, Rectangle rect, Color color)
        {
            int x = options == CenterOptions.CenterY ? rect.X : rect.X + (rect.Width - texture.Width) / 2;
            int y = options == CenterOptions.CenterX ? rect.Y : rect.Y + (rect.Height - texture.Height) / 2;
            texture.Draw(batch, new Vector2(x, y), color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Color color)
        {
            texture.Draw(batch, destination, color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? source, Color color)
        {
            texture.Draw(batch, position, source, color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Rectangle? source, Color color)
        {
            texture.Draw(batch, destination, source, color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Rectangle? source, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float depth)
        {
            texture.Draw(batch, destination, source, color, rotation, origin, effects, depth);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            texture.Draw(batch, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            texture.Draw(batch, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
        }
    }
}
