/*
 * Declares keybind callbacks and IKeybinder, which either binds a given button-or-key input or
 * cancels the bind.
 */
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public delegate void KeybindHandler(IKeybinder source);
    public delegate void RequestKeybindHandler(KeybindControl control);

    public interface IKeybinder
    {
        void BindKey(ButtonOrKey input);
        void CancelBind();
    }
}
