using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{    
    /// <summary>
    /// Generic delegate of a option change event handle.
    /// </summary>
    /// <param name="option">The resulting option change.</param>
    public delegate void ResolutionOptionsChangeHandler(ResolutionOption option);

    /// <summary>
    /// Provides the window mode and resolution option of a fullscreen setting.
    /// </summary>
    public interface IFullscreenOption
    {
        WindowMode Mode { get; }

        ResolutionOption ResolutionOption { get; set; }
    }
}
