using MidBoss.Entities;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MidBoss.Graphics.Sprites
{
    /// <summary>
    /// Drawable sprite contract: hit-testing the mouse against a drawn position, four Render
    /// overloads, a portrait texture, a settable mirroring flag, an animation flag and Clone.
    /// </summary>
    public interface ISprite
    {
        Boolean IsMouseOver(Vector2 pos, Point mousePos);

        /// <summary>
        /// Overloads differ in taking a SpriteRot or a SpriteBatch, and in whether pivot, rotation
        /// and depth z are passed.
        /// </summary>
        void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, Boolean occludes, float z);
        void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, Boolean occludes, float z);
        void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, Boolean occludes);
        void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, Boolean occludes, float z);

        SourceTexture Portrait { get; }

        Boolean Mirrored { get; set; }

        ISprite Clone();

        Boolean Animated { get; }
    }
}
