/*
 * Draws up to Styles[Style] log entries in a grey box whose bottom edge is where the bottom pane
 * image begins.
 */
using System;

namespace MidBossClassic.Ui
{
    /// <summary>
    /// The newest lines of Engine's log above the bottom pane; SwitchStyle cycles its size.
    /// </summary>
    public class TextLog : UIWindow
    {
        /// <summary>
        /// Line counts per style; the last, 0, hides the log, so SwitchStyle cycles 4, 8, 14, 0,
        /// then back to 4.
        /// </summary>
        public static readonly int[] Styles = { 4, 8, 14, 0 };
        public int Style;

        public TextLog()
        {
            Visible = false;
        }

        public void SwitchStyle()
        {
            Style = (Style + 1) % Styles.Length;
        }

        public override void Render(ISurface screen)
        {
            int lines = Math.Min(Styles[Style], Engine.LogText.Count);
            if (!Visible || lines == 0)
                return;
            int bottom = screen.Height - Content.GetImage("bottompane").Height;
            int top = bottom - lines * LineHeight;
            screen.Fill(new COLOR(204, 204, 204), new RECT(0, top, screen.Width, lines * LineHeight));
            SetCursor(5, top);
            // Printed from index lines - 1 down, so LogText[0] lands on the lowest row: style 4
            // with 10 entries shows [3], [2], [1], [0].
            for (int i = lines - 1; i >= 0; i--)
                PrintLine(screen, Engine.LogText[i]);
        }
    }
}
