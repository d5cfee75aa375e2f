using Galsavel.Framework.Collections;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Generic delegate of a option change event handle.
    /// </summary>
    /// <param name="option">The resulting option change.</param>
    public delegate void OptionChangedHandler(GameOption option);

    

    
}
