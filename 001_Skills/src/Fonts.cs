/*
 * Draws text onto a surface using a single font, loaded from the provider given to InitProvider on
 * the first draw and cached after that.
 */
namespace MidBossClassic
{
    public static class Font
    {
        static IFontProvider provider;
        static IFont font;

        public static void InitProvider(IFontProvider provider)
        {
            Font.provider = provider;
            // Clearing the cached font makes the next draw load it from the new provider.
            Font.font = null;
        }

        public static void DrawText(ISurface surface, string text, int x, int y, bool background = true, Align align = Align.Left, int width = 1, COLOR? color = null, COLOR? bgColor = null)
        {
            if (font == null)
            {
                if (provider == null)
                    throw new System.InvalidOperationException("Before using fonts, pass a font provider to Font.InitProvider");
                font = provider.LoadFont("misc/Vera.ttf", 10);
            }
            if (color == null)
                color = new COLOR(0, 0, 0);
            if (bgColor == null)
                bgColor = new COLOR(204, 204, 204);
            var render = font.Render(text, true, color.Value);
            // Width is the box to align in, e.g. width 100 with a 40-pixel render centered moves x
            // right by 30.
            if (align == Align.Center)
                x = x + (width - render.Width) / 2;
            else if (align == Align.Right)
                x = x + (width - render.Width);
            surface.Blit(render, new POINT(x, y));
        }
    }
}
