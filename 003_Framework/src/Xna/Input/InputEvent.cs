using System;
using Galsavel.Framework.IO;

namespace Galsavel.Framework.Xna.Input
{

    /// <summary>
    /// Offers an abstraction for mouse/keyboard events.
    /// </summary>
    public struct InputEvent
    {
        /// <summary>
        /// Gets a wrapper for a MouseEvent. If both this and Key are null, both are invalid.
        /// </summary>
        public MouseEvent? Mouse { get { return mouse; } }

        /// <summary>
        /// Gets a wrapper for a KeyboardEvent. If both this and Mouse are null, both are invalid.
        /// </summary>
        public KeyboardEvent? Key { get { return keyboard; } }

        MouseEvent? mouse;
        KeyboardEvent? keyboard;
        
        /// <summary>
        /// Creates a new InputEvent, wrapping a MouseEvent.
        /// </summary>
        /// <param name="mouse">The MouseEvent to wrap.</param>
        public InputEvent(MouseEvent mouse)
        {
            // A struct constructor must assign every field, so the unused side is set to null
            // explicitly.
            keyboard = null;
            this.mouse = mouse;
        }
        /// <summary>
        /// Creates a new InputEvent, wrapping a KeyboardEvent.
        /// </summary>
        /// <param name="keyboard">The KeyboardEvent to wrap.</param>
        public InputEvent(KeyboardEvent keyboard)
        {
            this.keyboard = keyboard;
            mouse = null;
        }

        /// <see cref="Object.ToString" />
        public override string ToString()
        {
            // Keyboard is checked first, so an event built from InputEvents, which holds both,
            // prints in its keyboard form.
            if (keyboard != null)
                return keyboard.Value.ToString();
            if (mouse != null)
                return mouse.Value.ToString();
            // Reached by default(InputEvent) or an unlisted InputEvents value, where both fields
            // are null.
            return "None";
        }

        /// <summary>
        /// Transforms an InputEvents value into this InputEvent.
        /// </summary>
        /// <param name="func">The enumeration of which to create an InputEvent.</param>
        /// <returns>An InputEvent created from the input enumeration.</returns>
        public static explicit operator InputEvent(InputEvents func)
        {
            InputEvent evt = new InputEvent();
            // Each value sets both Keyboard and Mouse, so the result matches either device. A
            // value not listed here leaves both null, which the properties treat as invalid.
            switch (func)
            {
                case InputEvents.Down:
                    evt.keyboard = KeyboardEvent.TAP_DOWN;
                    evt.mouse = MouseEvent.CLICK_DOWN;
                    break;
                case InputEvents.Up:
                    evt.keyboard = KeyboardEvent.TAP_UP;
                    evt.mouse = MouseEvent.CLICK_UP;
                    break;
                case InputEvents.HoldDown:
                    evt.keyboard = KeyboardEvent.HOLD_DOWN;
                    evt.mouse = MouseEvent.HOLD_DOWN;
                    break;
                case InputEvents.HoldUp:
                    evt.keyboard = KeyboardEvent.HOLD_UP;
                    evt.mouse = MouseEvent.HOLD_UP;
                    break;
            }
            return evt;
        }
    }
}
