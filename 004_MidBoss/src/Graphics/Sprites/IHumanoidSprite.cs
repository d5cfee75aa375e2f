/*
 * Sprite with an optional, settable mouth position that can be null.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics.Sprites
{
    public interface IHumanoidSprite
    {
        Point? MouthPosition { get; set; }
    }
}
