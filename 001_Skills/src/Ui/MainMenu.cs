/*
 * MainMenu draws the main menu with a large cursor at one of four fixed positions. MoveCursor
 * steps through them and wraps at either end. Render draws the tiled background only when not
 * InGame, then the spotlight, the menu art and the cursor at Positions[CursorPos].
 */
using System;
using System.Collections.Generic;

using MidBossClassic.Render;

namespace MidBossClassic.Ui
{
    public class MainMenu : UIWindow
    {
        public bool InGame;
        public int CursorPos;
        public List<POINT> Positions;
        public Mode FromMode;

        public MainMenu()
        {
            Visible = false;
            InGame = false;
            CursorPos = 0;
            Positions = new List<POINT>
            {
                new POINT(90, 112),
                new POINT(100, 141),
                new POINT(105, 170),
                new POINT(118, 199),
            };
            FromMode = Mode.Default;
        }

        public bool IsInGame()
        {
            return InGame;
        }

        /// <summary>
        /// Down and Right go forward and Up and Left go back. Moving past the last entry wraps to
        /// 0, and moving before 0 wraps to the last.
        /// </summary>
        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            if ((string)info == "Down" || (string)info == "Right")
            {
                CursorPos++;
            }
            else if ((string)info == "Up" || (string)info == "Left")
            {
                CursorPos--;
            }
            if (CursorPos >= Positions.Count)
            {
                CursorPos = 0;
            }
            if (CursorPos < 0)
            {
                CursorPos = Positions.Count - 1;
            }
        }

        public override void Render(ISurface screen)
        {
            if (!Visible)
            {
                return;
            }
            // In game the background is skipped, so whatever was drawn beforehand stays under the
            // spotlight.
            if (!InGame)
            {
                screen.Blit(Content.GetImage("tilebackground"), new POINT(0, 0));
            }
            screen.Blit(Content.GetImage("spotlight"), new POINT(0, 0));
            screen.Blit(Content.GetImage("mainmenu"), new POINT(0, 0));
            // CursorPos is used as an index directly, so it must stay in range, as MoveCursor
            // ensures.
            screen.Blit(Content.GetImage("bigcursor"), Positions[CursorPos]);
        }
    }
}
