/*
 * Lists the player body's skills under the current and maximum SP, with a cursor row and the
 * description of the skill under the cursor. MoveCursor wraps the cursor, and OnShow pulls it back
 * into range.
 */
using System.Collections.Generic;
using MidBossClassic.Skills;

namespace MidBossClassic.Ui
{
    /// <summary>
    /// The skills of the player's body, with their cost; the cursor picks the one to use.
    /// </summary>
    public class SkillPane : UIWindow
    {
        public int CursorPos;

        public SkillPane()
        {
            CursorPos = 0;
            Visible = false;
        }

        private List<Skill> Skills
        {
            get { return Engine.Player.Mobile.Skills; }
        }

        public Skill GetSelectedSkill()
        {
            return Skills[CursorPos];
        }

        public override void OnShow()
        {
            // The skill list may be shorter than when the pane was last open: with 2 skills and
            // CursorPos 3, the cursor returns to 0.
            if (CursorPos >= Skills.Count)
                CursorPos = 0;
        }

        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            if ((string)info == "Down")
                CursorPos += 1;
            else if ((string)info == "Up")
                CursorPos -= 1;
            // Wraps both ways: with 3 skills, Up from 0 gives (-1 + 3) % 3 = 2, and Down from 2
            // gives (3 + 3) % 3 = 0.
            CursorPos = (CursorPos + Skills.Count) % Skills.Count;
        }

        public override void Render(ISurface screen)
        {
            if (!Visible)
                return;
            IImage img = Content.GetImage("pane");
            int x = 24;
            screen.Blit(img, new POINT(11, 30));
            SetCursor(x, 34);
            PrintLine(screen, $"SP: {(int)Engine.Player.Sp} / {Engine.Player.MaxSp}");
            PrintLine(screen, "");
            // Each skill takes one printed line, so skill n sits n LineHeights below textY, where
            // the cursor is drawn.
            int textY = LineY;
            foreach (var skill in Skills)
                PrintLine(screen, skill.Passive ? $"{skill.Name} (passive)" : $"{skill.Name} ({skill.Cost} SP)");
            PrintLine(screen, "");
            PrintLine(screen, GetSelectedSkill().Desc);
            screen.Blit(Content.GetImage("cursor"), new POINT(x - 18, textY + LineHeight * CursorPos));
        }
    }
}
