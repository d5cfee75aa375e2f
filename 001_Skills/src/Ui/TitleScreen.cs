/*
 * Draws the tiled background with the spotlight over it, then two white lines centered across the
 * screen, the title one line above mid-height and the prompt one line below.
 */
namespace MidBossClassic.Ui
{
    public class TitleScreen : UIWindow
    {
        public override void Render(ISurface screen)
        {
            if (!Visible)
                return;
            screen.Blit(Content.GetImage("tilebackground"), new POINT(0, 0));
            screen.Blit(Content.GetImage("spotlight"), new POINT(0, 0));
            Font.DrawText(screen, "Mid Boss", 0, Engine.ScreenHeight / 2 - LineHeight, true, Align.Center, Engine.ScreenWidth, new COLOR(255, 255, 255));
            Font.DrawText(screen, "Press any key", 0, Engine.ScreenHeight / 2 + LineHeight, true, Align.Center, Engine.ScreenWidth, new COLOR(255, 255, 255));
        }
    }
}
