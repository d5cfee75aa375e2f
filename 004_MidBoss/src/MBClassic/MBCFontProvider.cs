using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBossClassic;
using TextureFontLib;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// The classic game's text. Its one font file, misc/Vera.ttf, is drawn with the texture font MidBoss made
    /// of it (the "MidBoss Classic" font) at the size asked for. Each text is rendered on a surface of its own,
    /// which lives until CleanUpSurfaces, once the frame is shown.
    /// </summary>
    public class MBCFontProvider : IFontProvider
    {
        private GraphicsDevice device;
        private Galsavel.Framework.Xna.Fonts.Font font;
        private List<MBCSurface> surfaces = new List<MBCSurface>();

        public MBCFontProvider(GraphicsDevice device, Galsavel.Framework.Xna.Fonts.Font font)
        {
            this.device = device;
            this.font = font;
        }

        public IFont LoadFont(string path, int size)
        {
            return new MBCFont(this, size);
        }

        public MBCSurface Render(string text, int size, COLOR color)
        {
            SpriteString str = font.CreateString(text, size, 0, 0, new Color(color.R, color.G, color.B));
            var surface = new MBCSurface(device, Math.Max(1, str.Width), Math.Max(1, str.Height));
            surface.Draw(str);
            surfaces.Add(surface);
            return surface;
        }

        /// <summary>
        /// Frees the surfaces of the texts rendered since the last call.
        /// </summary>
        public void CleanUpSurfaces()
        {
            foreach (var surface in surfaces)
                surface.Dispose();
            surfaces.Clear();
        }
    }

    public class MBCFont : IFont
    {
        private MBCFontProvider provider;
        private int size;

        public MBCFont(MBCFontProvider provider, int size)
        {
            this.provider = provider;
            this.size = size;
        }

        /// <summary>
        /// The texture font is drawn as it was made; antialias is its own.
        /// </summary>
        public IImage Render(string text, bool antialias, COLOR color)
        {
            return provider.Render(text, size, color);
        }
    }
}
