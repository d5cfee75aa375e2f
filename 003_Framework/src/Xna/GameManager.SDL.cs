/*
 * The static constructor registers the SDL2 resolver before any GameManager member is used. A
 * cursor's size is read straight from its SDL surface.
 */
using SDL2;

namespace Galsavel.Framework.Xna
{
    public abstract partial class GameManager
    {
        static GameManager()
        {
            SDL2Resolver.Register();
        }

        public partial class SDLCursor
        {
            public unsafe int Width
            {
                get { return ((SDL.SDL_Surface*)Surface)->w; }
            }

            public unsafe int Height
            {
                get { return ((SDL.SDL_Surface*)Surface)->h; }
            }
        }
    }
}
