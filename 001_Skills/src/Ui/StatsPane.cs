/*
 * Shows level, experience and stat points, then six stat rows from HP to Wil, each as the current
 * value over the form's value. The cursor picks one of these six rows and is drawn only while stat
 * points remain.
 */
using MidBossClassic.Pc;

namespace MidBossClassic.Ui
{
    /// <summary>
    /// The player's level and stats, each against the most the current form allows; with stat points
    /// left, a cursor picks the stat to raise.
    /// </summary>
    public class StatsPane : UIWindow
    {
        public int CursorPos;

        public StatsPane()
        {
            CursorPos = 0;
            Visible = false;
        }

        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            if ((string)info == "Down" || (string)info == "Right")
                CursorPos += 1;
            else if ((string)info == "Up" || (string)info == "Left")
                CursorPos -= 1;
            // Left and Right move like Up and Down; the position wraps over the six rows, so Up
            // from 0 gives (-1 + 6) % 6 = 5, the Wil row.
            CursorPos = (CursorPos + 6) % 6;
        }

        public override void Render(ISurface screen)
        {
            if (!Visible)
                return;
            IImage img = Content.GetImage("pane");
            int x = 24;
            screen.Blit(img, new POINT(11, 30));
            SetCursor(x, 34);

            Player pc = Engine.Player;
            PrintLine(screen, $"Level: {pc.Level}");
            PrintLine(screen, $"Exp: {pc.Exp} / {pc.ExpToLevel}");
            PrintLine(screen, $"Stat points: {pc.StatPoints}");
            PrintLine(screen, "");
            // textY is the HP row; CursorPos 0 to 5 maps to HP, Str, Agi, Con, Mag and Wil at
            // textY + LineHeight * CursorPos.
            int textY = LineY;
            PrintLine(screen, $"HP:  {pc.Health} / {pc.Mobile.FormHealth}");
            PrintLine(screen, $"Str: {pc.Str} / {pc.Mobile.FormStr}");
            PrintLine(screen, $"Agi: {pc.Agi} / {pc.Mobile.FormAgi}");
            PrintLine(screen, $"Con: {pc.Con} / {pc.Mobile.FormCon}");
            PrintLine(screen, $"Mag: {pc.Mag} / {pc.Mobile.FormMag}");
            PrintLine(screen, $"Wil: {pc.Wil} / {pc.Mobile.FormWil}");

            if (pc.StatPoints > 0)
                screen.Blit(Content.GetImage("cursor"), new POINT(x - 18, textY + LineHeight * CursorPos));
        }
    }
}
