/*
 * A pane, hidden at first, that names the mob and offers Yes and No; Choice true means Yes, and it
 * starts there.
 */
using MidBossClassic.Mobs;

namespace MidBossClassic.Ui
{
    /// <summary>
    /// Asks whether to possess a defeated vessel; Choice is the answer under the cursor.
    /// </summary>
    public class PossessPane : UIWindow
    {
        public bool Choice;
        public Mobile Mob;

        public PossessPane()
        {
            Choice = true;
            Visible = false;
        }

        /// <summary>
        /// With only two answers, any cursor key flips the choice; the key and info are ignored.
        /// </summary>
        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            Choice = !Choice;
        }

        public override void Render(ISurface screen)
        {
            if (!Visible || Mob == null)
                return;
            IImage img = Content.GetImage("pane");
            int x = 24;
            screen.Blit(img, new POINT(11, 30));
            SetCursor(x, 34);
            PrintLine(screen, $"Possess {Mob.GetName()}?");
            PrintLine(screen, "");
            // textY is the Yes row; the cursor sits there when Choice is true and one LineHeight
            // lower, on No, when it is false.
            int textY = LineY;
            PrintLine(screen, "Yes");
            PrintLine(screen, "No");
            screen.Blit(Content.GetImage("cursor"), new POINT(x - 18, textY + (Choice ? 0 : LineHeight)));
        }
    }
}
