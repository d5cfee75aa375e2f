/*
 * FormPane is the form and stats panel. MoveCursor keeps CursorPos on one of the six stat rows.
 * Render draws the pane with form name, experience lines and overlevel points, then the stat
 * labels and a column of values. It lists the body's skills in the right half and shows the cursor
 * only while overlevel points are available.
 */
using MidBossClassic.Render;
using MidBossClassic.Pc;
using MidBossClassic.Mobs;
using MidBossClassic.Skills;

namespace MidBossClassic.Ui
{
    public class FormPane : UIWindow
    {
        public int CursorPos;

        public FormPane()
        {
            CursorPos = 0;
            Visible = false;            
        }

        /// <summary>
        /// Down and Right move forward and Up and Left move back, wrapping within 0 to 5 to match
        /// the six stat rows. For example, Down from 5 gives 0, and Up from 0 gives 5.
        /// </summary>
        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            if ((string)info == "Down"){
                CursorPos += 1;
            }
            else if ((string)info == "Up"){
                CursorPos -= 1;
            }
            else if ((string)info == "Right"){
                CursorPos += 1;
            }
            else if ((string)info == "Left"){
                CursorPos -= 1;
            }

            while (CursorPos >= 6){
                CursorPos -= 6;
            }
            while(CursorPos < 0){
                CursorPos += 6;
            }
        }

        public override void Render(ISurface screen)
        {
            if (!Visible)
            {
                return;
            }
            IImage img = Content.GetImage("pane");
            int paneX = 11;
            int x = paneX;
            int y = 30;
            int maxX = 24;
            int maxY = y + 4;
            screen.Blit(img, new POINT(x, y));

            x = maxX;
            y = maxY;
            // All text starts at (24, 34), four pixels below the pane's top edge.
            SetCursor(x, y);
            
            Player pc = Engine.Player;
            Mobile player = Engine.Player.Mobile;
            string playerName = player.GetName();
            int exp = pc.GetSkillExpToLevel();
            int currentExp = pc.GetSkillExp(playerName);
            int formExp = pc.GetFormExpToLevel();
            int currentFormExp = pc.GetFormExp(playerName);
            int formPoints = pc.GetFormPoints();
            string formLine = $"Current form: {playerName}";
            if (pc.IsFormMaster()) {
                formLine += " [MASTER]";
            }
            PrintLine(screen, formLine);
            // When every skill is learned, the skill exp line shows dashes.
            if (pc.GetUnlearnedSkills().Count > 0) {
                PrintLine(screen, $"Skill exp: {currentExp} / {exp}");
            } else {
                PrintLine(screen, $"Skill exp: - / -");
            }
            // Form exp numbers are shown only for a form master. Otherwise the line shows dashes.
            if (!pc.IsFormMaster()) {
                PrintLine(screen, $"Form exp: - / -");
            } else {
                PrintLine(screen, $"Form exp: {currentFormExp} / {formExp}");
            }
            PrintLine(screen, $"Overlevel points: {formPoints}");
            PrintLine(screen, "");
            // This remembers where the stat labels start so the values and the cursor line up on
            // the same rows.
            int textY = LineY;
            PrintLine(screen, "HP:");
            PrintLine(screen, "Str:");
            PrintLine(screen, "Agi:");
            PrintLine(screen, "Con:");
            PrintLine(screen, "Mag:");
            PrintLine(screen, "Wil:");

            // The values column is 33 pixels to the right of the labels and starts on the same
            // row.
            SetCursor(x + 33, textY);
            PrintLine(screen, pc.Mobile.MaxHealth);
            PrintLine(screen, pc.Mobile.Str);
            PrintLine(screen, pc.Mobile.Agi);
            PrintLine(screen, pc.Mobile.Con);
            PrintLine(screen, pc.Mobile.Mag);
            PrintLine(screen, pc.Mobile.Wil);

            // The skill list starts one line below the header's top, in the right half of the
            // pane.
            SetCursor(paneX + img.Width / 2, y + LineHeight);
            PrintLine(screen, "Monster skills:");
            foreach (Skill skill in player.BaseSkills) {
                PrintLine(screen, $"{skill.Name}");
            }

            if (formPoints > 0) {
                // The cursor sits 18 pixels left of the labels, LineHeight times CursorPos down
                // from the first stat row.
                screen.Blit(Content.GetImage("cursor"), new POINT(x - 18, textY + LineHeight * CursorPos));
            }            
        }
    }
}
