/*
 * BottomPane is the status bar drawn along the bottom edge of the screen and is hidden until
 * shown. It prints level, HP, SP and the floor number. It then draws icons for Poison and Fear
 * from the right edge leftward, 16 pixels apart. Each icon fills up in proportion to the time the
 * condition has left.
 */
using System;

using MidBossClassic.Render;

namespace MidBossClassic.Ui
{
    public class BottomPane : UIWindow
    {
        public int Floor;
        public BottomPane()
        {
            Floor = 1;
            Visible = false;
        }

        public override void Render(ISurface screen)
        {
            if (!Visible)
            {
                return;
            }
            IImage img = Content.GetImage("bottompane");
            int x = 0;
            int y = screen.Height - img.Height;
            screen.Blit(img, new POINT(0, screen.Height - img.Height));
            x = 5;
            y += 3;
            // SP is cast to int, so fractions are truncated in the display.
            Font.DrawText(screen, $"Lvl: {Engine.Player.Level}   HP: {Engine.Player.Mobile.Health}/{Engine.Player.Mobile.MaxHealth}   SP: {(int)Engine.Player.Sp}/{Engine.Player.MaxSp}      {Floor}F", x, y);
            x = img.Width - 16;
            y = screen.Height - img.Height;
            if (Engine.Player.Mobile.HasCondition("Poison"))
            {
                // The remaining fraction is one minus elapsed over duration. For example,
                // PoisonedTime 2 of duration 8 gives 0.75.
                double perc = 1.0 - (double)Engine.Player.Mobile.PoisonedTime / Engine.Player.Mobile.PoisonDuration;
                DrawStatusIcon(screen, Content.GetImage("poison"), x, y, perc);
                x -= 16;
            }
            if (Engine.Player.Mobile.HasCondition("Fear"))
            {
                double perc = 1.0 - (double)Engine.Player.Mobile.FearTime / Engine.Player.Mobile.FearDuration;
                DrawStatusIcon(screen, Content.GetImage("fear"), x, y, perc);
                x -= 16;
            }
        }

        /// <summary>
        /// This draws a faint full icon, then draws the bottom filledHeight rows opaque on top of
        /// it. For example, a 16-pixel icon at 0.75 fills 12 rows, starting 4 rows down in both the
        /// source and the screen.
        /// </summary>
        public void DrawStatusIcon(ISurface screen, IImage img, int x, int y, double perc)
        {
            img.Alpha = 0.2509804f;
            screen.Blit(img, new POINT(x, y));
            // The alpha is put back to full before the second blit so the filled part draws
            // opaque.
            img.Alpha = 1.0f;
            int filledHeight = (int)Math.Round(img.Height * perc, MidpointRounding.AwayFromZero);
            int width = img.Width;
            int remainingHeight = img.Height - filledHeight;
            screen.Blit(img, new POINT(x, y + remainingHeight), new RECT(0, remainingHeight, width, filledHeight));
        }
    }
}
