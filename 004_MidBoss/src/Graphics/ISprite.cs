/*
 * Declares the contract for drawable sprites: hit-testing against a mouse point, several Render
 * overloads that differ in drawing target, pivot, rotation and depth, plus a portrait texture,
 * mirroring, animation flag and cloning.
 */
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    public interface ISprite
    {
        bool IsMouseOver(Vector2 pos, Point mousePos);

        /// <summary>
        /// The only overload whose drawing target is a SpriteRot rather than a SpriteBatch.
        /// </summary>
        void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z);

        void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z);

        /// <summary>
        /// The shortest overload passes no pivot, rotation or depth value.
        /// </summary>
        void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes);

        void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z);

        SourceTexture Portrait { get; }

        bool Mirrored { get; set; }

        ISprite Clone();

        bool Animated { get; }
    }
}
