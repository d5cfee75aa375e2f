using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
    public enum KeyboardEvent : int
    {
        TAP_UP,
        TAP_DOWN,
        HOLD_UP,
        HOLD_DOWN,
        NONE
    }

    public enum MouseEvent : int
    {
        CLICK_UP,
        CLICK_DOWN,
        DOUBLE_CLICK,
        HOLD_UP,
        HOLD_DOWN,
        NONE
    }

    public enum MouseButton : int
    {
        LMB,
        RMB,
        MMB,
        None,
        MouseButton4,
        MouseButton5,
        ScrollDown,
        ScrollUp,
        Left = LMB,
        Right = RMB,
        Middle = MMB
    }

    public enum InputType : int
    {
        KEYBOARD,
        MOUSE
    }

    public enum InputEvents : int
    {
        Down,
        HoldDown,
        HoldUp,
        Up
    }

    public interface ITextInput : System.IDisposable
    {
        void ClearBuffer();

        void Insert(string text);

        void Insert(char c);

        string Buffer { get; }
    }
}
