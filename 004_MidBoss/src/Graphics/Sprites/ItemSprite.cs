/*
 * Item sprites are drawn and hit-tested half a tile higher than the position they are given. Every
 * Render overload and IsMouseOver subtract Engine.TileHeight / 2 from the Y coordinate and then
 * pass everything else unchanged to BasicSprite.
 */
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics.Sprites
{
    public class ItemSprite : BasicSprite
    {
        public ItemSprite(SourceTexture texture) : base(texture) { }
        public ItemSprite(SourceTexture texture, Rectangle source) : base(texture, source) { }
        public ItemSprite(Texture2D texture) : base(texture) { }
        public ItemSprite(Texture2D texture, Rectangle source) : base(texture, source) { }

        public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes)
        {
            // The item is lifted above its tile. For example, with a tile height of 32, a position
            // of (100, 200) is drawn at (100, 184).
            base.Render(batch, pos - new Vector2(0, Engine.TileHeight / 2), dir, color, occludes);
        }

        public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
        {
            base.Render(batch, pos - new Vector2(0, Engine.TileHeight / 2), dir, color, occludes, z);
        }

        public override void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            base.Render(rot, pivot, pos - new Vector2(0, Engine.TileHeight / 2), dir, color, rotation, occludes, z);
        }

        public override void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            base.Render(batch, pivot, pos - new Vector2(0, Engine.TileHeight / 2), dir, color, rotation, occludes, z);
        }

        public override bool IsMouseOver(Vector2 pos, Point mousePos)
        {
            // The hit test uses the same lift as Render, so a click lands on the spot where the
            // item is actually drawn.
            return base.IsMouseOver(pos - new Vector2(0, Engine.TileHeight / 2), mousePos);
        }

        public override ISprite Clone()
        {
            // The clone is built from the texture field alone.
            return new ItemSprite(texture);
        }
    }
}
