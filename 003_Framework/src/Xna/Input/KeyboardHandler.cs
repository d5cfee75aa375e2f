using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
    public struct KeyboardRegistration
    {
        public KeyboardEvent Event;
        public KeyboardCallback Callback;

        public KeyboardRegistration(KeyboardEvent kbevent, KeyboardCallback callback)
        {
            this.Event = kbevent;
            this.Callback = callback;
        }
    }

    public struct KeyCombination
    {
        public Keys Key;
        public int CursorType;
        public bool Shift, Control;
        public KeyboardEvent Event;

        public KeyCombination(Keys key, int cursorType, bool shift, bool control, KeyboardEvent keyboardEvent)
        {
            Key = key;
            CursorType = cursorType;
            Shift = shift;
            Control = control;
            Event = keyboardEvent;
        }
    }

    /// <summary>
    /// Handles the keyboard: calls the callback bound to a key combination when its event happens, the way
    /// <see cref="MouseHandler"/> does for the mouse.
    /// </summary>
    public class KeyboardHandler
    {
        private Dictionary<KeyCombination, KeyboardRegistration> registeredKeys = new Dictionary<KeyCombination, KeyboardRegistration>();
        private KeyboardState keyboardState;
        private KeyboardState lastKeyboardState;
        private bool anyKey;
        private AnyKeyCallback anyKeyFunc;

        /// <summary>
        /// Registers a key combination; a combination registered twice keeps the last callback.
        /// </summary>
        /// <param name="cursorType">Type of cursor for which the callback applies; 0 or less for any.</param>
        public KeyCombination? Bind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift, bool control, KeyboardCallback callback)
        {
            var combi = new KeyCombination(key, cursorType, shift, control, kbEvent);
            registeredKeys[combi] = new KeyboardRegistration(kbEvent, callback);
            return combi;
        }

        public KeyCombination? Unbind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift, bool control)
        {
            var combi = new KeyCombination(key, cursorType, shift, control, kbEvent);
            if (!registeredKeys.Remove(combi))
            {
                return null;
            }
            return combi;
        }

        /// <summary>
        /// Calls the callback with the first key pressed instead of any bound callback.
        /// </summary>
        public void AnyKey(AnyKeyCallback callBack)
        {
            anyKey = true;
            anyKeyFunc = callBack;
        }

        public void DisableAnyKey()
        {
            anyKey = false;
        }

        public void ClearBinds()
        {
            registeredKeys.Clear();
        }

        public void HandleEvents(TimeSpan totalGameTime, Enum cursorType, bool isActive)
        {
            HandleEvents(totalGameTime, Convert.ToInt32(cursorType), isActive);
        }

        /// <summary>
        /// Should be called every frame: compares the keyboard with the last frame and calls the callbacks
        /// whose combination happened.
        /// </summary>
        /// <param name="state">The keyboard to read; the real keyboard if null.</param>
        public void HandleEvents(TimeSpan totalGameTime, int cursorType, bool isActive, KeyboardState? state = null)
        {
            if (!isActive)
            {
                return;
            }

            keyboardState = state ?? Keyboard.GetState();

            if (!Paused)
            {
                if (anyKey)
                {
                    foreach (Keys key in keyboardState.GetPressedKeys())
                    {
                        if (lastKeyboardState.IsKeyUp(key))
                        {
                            anyKey = false;
                            if (anyKeyFunc != null)
                                anyKeyFunc(totalGameTime, new ButtonOrKey(key));
                            break;
                        }
                    }
                }
                else
                {
                    foreach (KeyCombination combi in registeredKeys.Keys.ToArray())
                    {
                        KeyboardRegistration registration;
                        if (!registeredKeys.TryGetValue(combi, out registration))
                            continue;
                        if ((combi.CursorType == cursorType || combi.CursorType <= 0) && Happened(combi))
                            registration.Callback(totalGameTime, combi);
                    }
                }
            }

            lastKeyboardState = keyboardState;
        }

        private bool Happened(KeyCombination combi)
        {
            if (combi.Shift && keyboardState.IsKeyUp(Keys.LeftShift) && keyboardState.IsKeyUp(Keys.RightShift))
                return false;
            if (combi.Control && keyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyUp(Keys.RightControl))
                return false;

            bool down = keyboardState.IsKeyDown(combi.Key);
            bool wasDown = lastKeyboardState.IsKeyDown(combi.Key);
            switch (combi.Event)
            {
                case KeyboardEvent.TAP_DOWN:
                    return down && !wasDown;
                case KeyboardEvent.TAP_UP:
                    return !down && wasDown;
                case KeyboardEvent.HOLD_DOWN:
                    return down && wasDown;
                case KeyboardEvent.HOLD_UP:
                    return !down && !wasDown;
                default:
                    return false;
            }
        }

        /// <summary>
        /// While paused, the keyboard is followed but no callback is called.
        /// </summary>
        public bool Paused { get; set; }
    }
}
