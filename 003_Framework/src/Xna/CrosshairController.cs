using Galsavel.Framework.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.AI;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.Physics;
using Galsavel.Framework.Integration;


namespace Galsavel.Framework.Xna
{
    public enum FullscreenMode
    {
        /// <summary>
        /// Scales the image to the window, and leaves a black border on the top and bottom
        /// </summary>
        LetterBox,
        /// <summary>
        /// Scales the image to the window, and leaves a black border on the left and right
        /// </summary>
        PillarBox,
        /// <summary>
        /// Fills the screen with the closest display mode at least as large, whatever its shape
        /// </summary>
        Borderless
    }
}
