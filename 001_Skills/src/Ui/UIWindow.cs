/*
 * UIWindow is the base for panels. It has a Visible flag and Show and Hide methods that call
 * overridable hooks after setting the flag. It also has a simple text cursor. SetCursor places it,
 * and each PrintLine draws at the cursor and then moves down LineHeight pixels.
 */
using MidBossClassic.Render;

namespace MidBossClassic.Ui
{
    public abstract class UIWindow : Renderable
    {
        public bool Visible;

        public int LineY;
        public int LineX;
        public int LineHeight;

        public UIWindow()
        {
            // Windows start visible, and each subclass shown here sets itself hidden in its
            // constructor.
            Visible = true;
            LineHeight = 14;
        }

        public void Show()
        {
            Visible = true;
            OnShow();
        }
        public virtual void OnShow()
        {

        }
        public void Hide()
        {
            Visible = false;
            OnHide();
        }
        public virtual void OnHide()
        {

        }

        public void SetCursor(int x, int y)
        {
            LineX = x;
            LineY = y;
        }

        /// <summary>
        /// With no colour given, text is drawn in black.
        /// </summary>
        public void PrintLine(ISurface screen, object text, COLOR? c = null)
        {
            COLOR color = c ?? new COLOR(0, 0, 0);
            Font.DrawText(screen, text.ToStringInvariant(), LineX, LineY, true, Align.Left, 1, color);
            LineY += LineHeight;
        }
    }
}
