/*
 * Supplies the right-click menu for a movable widget, offering a lock toggle and a reset to a
 * fixed default position. The constructor builds both items, syncs their labels and enabled states
 * with the widget's current lock, then subscribes to the widget's OnLock event. This keeps the
 * menu correct even when the lock changes from somewhere else.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    public class MovableWidgetContextMenu : ContextMenu
    {
        private Widget parent;
        private MenuItem unlock;
        private MenuItem restorePos;
        private Point defaultPos;

        public MovableWidgetContextMenu(Widget parent, Font font, Point defaultPos) :
            base(Color.Black, font, 0, false, false)
        {
            this.parent = parent;
            this.defaultPos = defaultPos;
            // The item's label is rewritten by SetMenuItemStates, so the text given here is only a
            // placeholder until that call.
            this.unlock = AddMenuItem("Unlock", Unlock, false);
            this.restorePos = AddMenuItem("Reset position", RestorePosition, false);
            SetMenuItemStates();
            this.parent.OnLock += OnParentLock;
        }

        private void SetMenuItemStates()
        {
            // The label names the action the click would perform, so a locked widget shows
            // "Unlock". Resetting is disabled while locked so a locked widget cannot be moved.
            unlock.Text = parent.Locked ? "Unlock" : "Lock";
            restorePos.Enabled = !parent.Locked;
        }

        private void Unlock(Widget source)
        {
            // The menu state is refreshed directly here as well as through the OnLock handler.
            parent.SetLocked(!parent.Locked);
            SetMenuItemStates();
        }

        private void RestorePosition(Widget source)
        {
            parent.SetPosition(defaultPos);
        }

        private void OnParentLock(Widget source, bool locked)
        {
            SetMenuItemStates();
        }
    }
}
