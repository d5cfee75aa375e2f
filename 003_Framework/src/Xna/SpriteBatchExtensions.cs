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

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? source, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth)
        {
            texture.Draw(batch, position, source, color, rotation, origin, scale, effects, depth);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? source, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float depth)
        {
            texture.Draw(batch, position, source, color, rotation, origin, scale, effects, depth);
        }
    }
}
