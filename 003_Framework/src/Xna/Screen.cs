using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Defines the settings for the <seealso cref="Screen"/> to operate from.
    /// </summary>
    public enum WindowMode
    {
        /// <summary>
        /// The <seealso cref="Screen"/> will operate in windowed mode.
        /// </summary>
        Windowed,
        /// <summary>
        /// The <seealso cref="Screen"/> will operate in fullscreen mode.
        /// </summary>
        Fullscreen,
        /// <summary>
        /// The <seealso cref="Screen"/> will operate in fullscreen window mode (borderless fullscreen).
        /// </summary>
        FullscreenWindowed,
        Borderless = FullscreenWindowed
    }
}
