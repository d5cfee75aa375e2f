using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using SDL2;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// Provides extensions for the GameWindow class.
    /// </summary>
    public static class GameWindowExtensions {

        /// <summary>
        /// Sets the window position.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="position">The new position.</param>
        public static void SetPosition(this GameWindow window, Point position) {
            // window.Handle goes straight to SDL, so it must be an SDL window handle; the point is
            // in screen coordinates.
            SDL.SDL_SetWindowPosition(window.Handle, position.X, position.Y);
        }

        /// <summary>
        /// Gets the window position.
        /// </summary>
        /// <param name="window"></param>
        /// <returns>The position of the window.</returns>
        public static Point GetPosition(this GameWindow window) {
            int x, y;
            // SDL fills x and y with the window's current screen position.
            SDL.SDL_GetWindowPosition(window.Handle, out x, out y);
            return new Point(x, y);
        }

    }

}
