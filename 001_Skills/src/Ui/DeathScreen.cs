using MidBossClassic.Render;

namespace MidBossClassic.Ui {
    public class DeathScreen : UIWindow {
        public DeathScreen() {
            Visible = false;
        }

        public override void Render(ISurface screen) {
            if (!Visible) {
                return;
            }
            // The spotlight is drawn first so the game-over image sits on top of it.
            screen.Blit(Content.GetImage("spotlight"), new POINT(0, 0));
            IImage img = Content.GetImage("gameover");
            // Centres the image on the engine's screen size, not the surface's.
            screen.Blit(img, new POINT((Engine.ScreenWidth - img.Width) / 2, (Engine.ScreenHeight - img.Height) / 2));
        }
    }
}
