using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna
{
    /// <summary>
    /// Denotes the two available timing types. (Game/Real)
    /// </summary>
    public enum TimingType
    {
        /// <summary>
        /// Indicates the elapsed game-time since game start, this timespan can, and optionally should be customized based on the last updates.
        /// </summary>
        Game,
        /// <summary>
        /// Indicates the actual less-customized elapsed time since game start.
        /// </summary>
        Real,
        Time = Game,
        GameTimeUI = Game,
        RealTime = Real,
        Unscaled = Real,
        Absolute = Real
    }
}
