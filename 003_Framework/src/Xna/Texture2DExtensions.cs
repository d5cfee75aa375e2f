using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SDL2;
using Galsavel.Framework.Integration;

namespace Galsavel.Framework.Xna {
    /// <summary>
    /// <para>Provides helpful extensions for the Texture2D class.</para>
    /// </summary>
    public static partial class Texture2DExtensions {


        /// <summary>
        /// <para>Allocates bitmap data for a Texture2D instance.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static IntPtr ToCursorPtr(this Texture2D rd, int width, int height) {
            return ToCursorPtr(rd, new Rect(0, 0, width, height));
        }
        
        /// <summary>
        /// <para>Allocates bitmap data for a Texture2D instance.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static IntPtr ToCursorPtr(this Texture2D rd, Rectangle rect) {
            return ToCursorPtr(rd, (Rect) rect);
        }

        /// <summary>
        /// <para>Allocates bitmap data for a Texture2D instance.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <returns></returns>
        public static IntPtr ToCursorPtr(this Texture2D rd) {
            return ToCursorPtr(rd, new Rect(0, 0, rd.Width, rd.Height));
        }

        private static IntPtr ToCursorPtr(this Texture2D rd, Rect rect) {
            return ToBitmap(rd, rect);
        }

        private unsafe static IntPtr ToBitmap(this Texture2D rd, Rect rect) {
            byte[] dat = ToBytes(rd, rect);
            IntPtr surface = SDL.SDL_CreateRGBSurfaceWithFormat(0, rect.Width, rect.Height, 32, SDL.SDL_PIXELFORMAT_ABGR8888);
            SDL.SDL_Surface* surfaceStruct = (SDL.SDL_Surface*) (void*) surface;
            for (int y = 0; y < rect.Height; y++)
                System.Runtime.InteropServices.Marshal.Copy(dat, y * rect.Width * 4, surfaceStruct->pixels + y * surfaceStruct->pitch, rect.Width * 4);
            return surface;
        }

        /// <summary>
        /// Converts a surface to the true 32bppPRgba if needed.
        /// </summary>
        /// <param name="surface"></param>
        /// <returns></returns>
        private unsafe static IntPtr INTERNAL_convertSurfaceFormat( IntPtr surface ) {
            IntPtr result = surface;
            SDL.SDL_Surface* surfaceStruct = (SDL.SDL_Surface*) (void*) surface;
            SDL.SDL_PixelFormat* pixelStruct = (SDL.SDL_PixelFormat*) (void*) surfaceStruct->format;
            if (pixelStruct->format != SDL.SDL_PIXELFORMAT_ABGR8888)
            {
                 result = SDL.SDL_ConvertSurfaceFormat(
                        surface,
                        SDL.SDL_PIXELFORMAT_ABGR8888,
                        0
                 );
                 SDL.SDL_FreeSurface(surface);
            }
            return result;
        }
        
        /// <summary>
        /// <para>Converts a Texture2D instance to a bitmap.</para>
        /// <para>Note that you should free the bitmap using SDL.SDL_FreeSurface.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static IntPtr ToBitmap(this Texture2D rd, int width, int height) {
            return ToBitmap(rd, new Rect(0, 0, width, height));
        }
        
        /// <summary>
        /// <para>Converts a Texture2D instance to a bitmap.</para>
        /// <para>Note that you should free the bitmap using SDL.SDL_FreeSurface.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static IntPtr ToBitmap(this Texture2D rd, Rectangle rect) {
            return ToBitmap(rd, (Rect) rect);
        }

        /// <summary>
        /// <para>Converts a Texture2D instance to a bitmap.</para>
        /// <para>Note that you should free the bitmap using SDL.SDL_FreeSurface.</para>
        /// </summary>
        /// <param name="rd"></param>
        /// <returns></returns>
        public static IntPtr ToBitmap(this Texture2D rd) {
            return ToBitmap(rd, new Rect(0, 0, rd.Width, rd.Height));
        }

        /// <summary>
        /// Gets the raw bytes for the texture.
        /// </summary>
        /// <param name="rd"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this Texture2D rd) {
            return ToBytes(rd, new Rect(0,0, rd.Width, rd.Height));
        }

        /// <summary>
        /// Gets the raw bytes for the texture.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this Texture2D rd, int width, int height) {
            return ToBytes(rd, new Rect(0, 0, width, height));
        }

        /// <summary>
        /// Gets the raw bytes for the texture.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static byte[] ToBytes(this Texture2D rd, Rectangle rect) {
            return ToBytes(rd, (Rect) rect);
        }

        private static byte[] ToBytes(this Texture2D rd, Rect rect) {
            byte[] dat = new byte[(rect.Height * rect.Width) * 4];
            rd.GetData(0, (Rectangle) rect, dat, 0, dat.Length);
            return dat;
        }
    }
}
