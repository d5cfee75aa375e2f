using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;


namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Defines all possible centering options when rendering sprites using <seealso cref="CenterOptions"/>.
    /// </summary>
    public enum CenterOptions
    {
        /// <summary>
        /// Center the sprite along the X axis. The sprite remains using its Y coordinates.
        /// </summary>
        CenterX,
        /// <summary>
        /// Center the sprite along the Y axis. The sprite remains using its X coordinates.
        /// </summary>
        CenterY,
        /// <summary>
        /// Center the sprite along the X and Y axis.
        /// </summary>
        Center,
        Horizontal = CenterX,
        Both = Center,
        Middle = Center,
        // Its only caller (the controls overlay) places the key hints half the sprite's height above and below the point
        X = Center
    }
}
