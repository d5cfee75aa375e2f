/*
 * Enumerations naming keyboard and mouse event kinds, mouse buttons and input sources, plus a
 * disposable text input contract; several enums carry alias members that share a value with an
 * earlier one.
 */
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
    public enum KeyboardEvent : int
    {
        TAP_UP,
        TAP_DOWN,
        HOLD_UP,
        HOLD_DOWN,
        NONE,
        /// <summary>
        /// Press and Pressed both equal TAP_DOWN (value 1), so comparisons treat all three as the
        /// same event.
        /// </summary>
        Press = TAP_DOWN,
        Pressed = TAP_DOWN
    }

    public enum MouseEvent : int
    {
        CLICK_UP,
        CLICK_DOWN,
        DOUBLE_CLICK,
        HOLD_UP,
        HOLD_DOWN,
        NONE,
        Up = CLICK_UP,
        Down = CLICK_DOWN,
        DoubleClick = DOUBLE_CLICK
    }

    public enum MouseButton : int
    {
        LMB,
        RMB,
        MMB,
        None,
        /// <summary>
        /// None sits at 3, so extra buttons and scroll directions start at 4.
        /// </summary>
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
        Up,
        Press = Down,
        // fires every frame while held
        Pressed = HoldDown,
        // fires when the key is let go
        Delayed = Up
    }

    public interface ITextInput : System.IDisposable
    {
        void ClearBuffer();

        void Insert(string text);

        void Insert(char c);

        string Buffer { get; }
    }
}
