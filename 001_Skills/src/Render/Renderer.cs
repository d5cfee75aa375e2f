/*
 * Each frame clears the display's screen to black and draws the live renderables over it in list
 * order, so later entries cover earlier ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace MidBossClassic.Render
{
    /// <summary>
    /// Draws every renderable, in order, into the display's screen.
    /// </summary>
    public class Renderer
    {
        public List<Renderable> Renderables = new List<Renderable>();
        public int Scale;
        private IDisplay display;

        public Renderer(int scale, IDisplay display)
        {
            // display must be set before Resize, which calls SetMode on it.
            this.display = display;
            Resize(scale);
        }

        public void Resize(int scale)
        {
            Scale = scale;
            display.SetMode(Engine.ScreenWidth, Engine.ScreenHeight, scale);
        }

        public void Render()
        {
            var screen = display.Screen;
            screen.Fill(new COLOR(0, 0, 0));
            Renderables.RemoveAll(r => r.IsDisposed);
            // Iterates a copy, so a renderable may change the list while drawing.
            foreach (var renderable in Renderables.ToList())
                renderable.Render(screen);
        }
    }
}
