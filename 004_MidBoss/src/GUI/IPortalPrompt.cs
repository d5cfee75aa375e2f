/*
 * Prompt contract exposing accept and cancel click events.
 */
using Galsavel.Framework.Xna.GUI;

namespace MidBoss.GUI
{
    public interface IPortalPrompt
    {
        event ClickEventHandler OnAccept;
        event ClickEventHandler OnCancel;
    }
}
