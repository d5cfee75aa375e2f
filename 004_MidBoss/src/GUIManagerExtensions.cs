/*
 * Adds two GUIManager helpers: one closes the visible child named "Dialog Window", but only while
 * the manager is modal. The other returns the last visible, enabled widget that implements
 * IPrompt.
 */
using Galsavel.Framework.Xna.GUI;
using MidBoss.GUI;

namespace MidBoss
{
    public static class GUIManagerExtensions
    {
        public static bool TryCloseDialogWindow(this GUIManager gui)
        {
            if (gui.Modal)
            {
                Widget dialogWindow;

                if (gui.Child.TryGetValue("Dialog Window", out dialogWindow))
                {
                    if (dialogWindow != null && dialogWindow.Visible)
                    {
                        dialogWindow.Close();
                        return true;
                    }
                }
            }

            // False covers four cases: not modal, no such child, a null entry, or a hidden window.
            return false;
        }

        public static IPrompt GetPrompt(this GUIManager gui)
        {
            // Scanning from the end means the widget latest in the list wins when several prompts
            // qualify.
            for (int i = gui.Widgets.Count - 1; i >= 0; i--)
            {
                var prompt = gui.Widgets[i] as IPrompt;

                if (prompt != null && gui.Widgets[i].Visible && gui.Widgets[i].IsEnabled)
                {
                    return prompt;
                }
            }

            return null;
        }
    }
}
