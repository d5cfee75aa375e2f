using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
    /// <summary>
    /// Defines a mouse button.
    /// </summary>
    [Flags]
    public enum MouseButton
    {
        /// <summary>
        /// A left mouse button.
        /// </summary>
        Left = 0x01,
        /// <summary>
        /// A right mouse button.
        /// </summary>
        Right = 0x02,
        /// <summary>
        /// A middle mouse button.
        /// </summary>
        Middle = 0x04,
        /// <summary>
        /// A second mouse button.
        /// </summary>
        Second = 0x08,
        /// <summary>
        /// No mouse button.
        /// </summary>
        None = 0x10
    }
}
