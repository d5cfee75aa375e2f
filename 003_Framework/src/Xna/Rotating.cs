using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Specifies the origin of the rotation.
    /// </summary>
    public enum RotationOrigin
    {
        Left,
        Right,
        Top,
        Bottom,
        /// <summary>
        /// Default aliases Left (value 0), so ToString on either may print the other name.
        /// </summary>
        Default = Left
    }
    /// <summary>
    /// Specifies the quality of rotated sprites.
    /// </summary>
    public enum SpriteRotQuality
    {
        VeryLow,
        Low,
        Medium,
        High
    }
}
