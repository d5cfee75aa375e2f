/*
 * Value types for mouse handling. MouseInfo carries the pointer position and scroll-wheel change
 * handed to callbacks, MouseCombination describes a binding and serves as its lookup key, and
 * MouseRegistration pairs an event with its callback.
 */
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.Input
{
    public struct MouseInfo
    {
        public int ScrollWheelChange;
        public int X, Y;

        public MouseInfo(int scrollWheelChange, int x, int y)
        {
            ScrollWheelChange = scrollWheelChange;
            X = x;
            Y = y;
        }

        /// <summary>
        /// A new Point is built from X and Y on each read, so changing the fields changes the next
        /// Point returned.
        /// </summary>
        public Point Position
        {
            get { return new Point(X, Y); }
        }
    }

    public struct MouseCombination
    {
        public MouseButton Button;
        public int CursorType;
        public bool Shift, Control;
        public MouseEvent Event;

        public MouseCombination(MouseButton button, int cursorType, bool shift, bool control, MouseEvent mouseEvent)
        {
            Button = button;
            CursorType = cursorType;
            Shift = shift;
            Control = control;
            Event = mouseEvent;
        }

        /// <summary>
        /// Uses the same layout as InputCombination.ToString, so log messages from either type read
        /// alike.
        /// </summary>
        public override string ToString()
        {
            return CursorType.ToString() + " " + (Shift ? "SHIFT " : "") +
                                                     (Control ? "CONTROL " : "") +
                                                     Button.ToString() + " (" + Event.ToString() + ")";
        }
    }

    public struct MouseRegistration
    {
        public MouseEvent Event;
        public MouseCallback Callback;

        public MouseRegistration(MouseEvent mouseEvent, MouseCallback callback)
        {
            this.Event = mouseEvent;
            this.Callback = callback;
        }
    }
}
