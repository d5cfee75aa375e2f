/*
 * Combines keyboard and mouse input into one binding table. Each Bind call first registers the
 * combination with the KeyboardHandler or MouseHandler, giving it KeyboardInput or MouseInput as
 * the callback. It then records the returned combination here with the caller's callback and
 * argument. When a sub-handler fires, the combination is rebuilt as an InputCombination and looked
 * up, and the stored callback runs with the stored argument. Both layers keep their own maps, so
 * binding, unbinding and clearing must go through both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.Input
{
    /// <summary>
    /// Value-type key for registeredEvents. The dictionary compares all five fields, so a lookup
    /// matches only when the button or key, cursor type, both modifier flags and event all equal
    /// those used at bind time.
    /// </summary>
    public struct InputCombination
    {
        ButtonOrKey input;
        int cursorType;
        bool shift;
        bool control;
        InputEvent ievent;

        public InputCombination(ButtonOrKey input, int cursorType, bool shift, bool control, InputEvent inputEvent)
        {
            this.input = input;
            this.cursorType = cursorType;
            this.shift = shift;
            this.control = control;
            this.ievent = inputEvent;
        }

        /// <summary>
        /// Used by MouseInput; it copies the same fields the same way Bind does, so both produce
        /// equal keys for equal mouse combinations.
        /// </summary>
        public InputCombination(MouseCombination combi)
        {
            this.input = new ButtonOrKey(combi.Button);
            this.cursorType = combi.CursorType;
            this.shift = combi.Shift;
            this.control = combi.Control;
            this.ievent = new InputEvent(combi.Event);
        }

        /// <summary>
        /// Used by KeyboardInput; it builds the key the same way the keyboard Bind overload does,
        /// so a bound combination handed back by the KeyboardHandler finds its entry.
        /// </summary>
        public InputCombination(KeyCombination combi)
        {
            this.input = new ButtonOrKey(combi.Key);
            this.cursorType = combi.CursorType;
            this.shift = combi.Shift;
            this.control = combi.Control;
            this.ievent = new InputEvent(combi.Event);
        }   

        /// <summary>
        /// Gives the cursor type, then the optional SHIFT and CONTROL words, then the input and its
        /// event in brackets. For example, cursor 2 with only shift gives "2 SHIFT " followed by
        /// the input and event. It is used in the warning messages.
        /// </summary>
        public override string ToString()
        {
            return cursorType + " " + (shift ? "SHIFT " : "") +
                		         (control ? "CONTROL " : "") +
                                 input.ToString() + " (" + ievent.ToString() + ")";
        }

        public ButtonOrKey Input { get { return this.input; } }
        public int CursorType { get { return this.cursorType; } }

        /// <summary>
        /// Indicates whether or not SHIFT needs to be
        /// pressed in order to trigger the input.
        /// </summary>
        public bool Shift { get { return this.shift; } }

        /// <summary>
        /// Indicates whether or not CONTROL needs to be
        /// pressed in order to trigger the input.
        /// </summary>
        public bool Control { get { return this.control; } }
        public InputEvent Event { get { return this.ievent; } }
    }

    /// <summary>
    /// Value stored for each combination: the event, the caller's callback, and the optional enum
    /// argument that is passed back to that callback as its last parameter.
    /// </summary>
    public struct InputRegistration
    {
        InputEvent ievent;
        InputCallback callback;
        /// <summary>
        /// Holds the argument given to Bind, not a kind of event.
        /// </summary>
        Enum eventType;

        public InputRegistration(InputEvent inputEvent, InputCallback callback, Enum eventType = null)
        {
            this.ievent = inputEvent;
            this.callback = callback;
            this.eventType = eventType;
        }

        public InputEvent Event { get { return this.ievent; } set { this.ievent = value; } }
        public InputCallback Callback { get { return this.callback; } set { this.callback = value; } }
        public Enum EventType { get { return this.eventType; } set { this.eventType = value; } }
    }

    /// <summary>
    /// Unified handling of input from a <see cref="KeyboardHandler"/> and a <see cref="MouseHandler"/>.
    /// </summary>
    public class InputHandler
    {
        private KeyboardHandler kbHandler;
        private MouseHandler mouseHandler;
        /// <summary>
        /// Keyed by the combination the sub-handler returned from its own Bind. Entries must be
        /// added and removed alongside the sub-handler's map, or input arrives with no registered
        /// event and is only logged.
        /// </summary>
        Dictionary<InputCombination, InputRegistration> registeredEvents;
        /// <summary>
        /// Caller's callback for any-key mode; AnyKeyInput calls it after turning the mode off on
        /// both devices.
        /// </summary>
        AnyKeyCallback anyKeyFunc;

        public InputHandler(TimeSpan doubleClickTime)
        {
            this.registeredEvents = new Dictionary<InputCombination, InputRegistration>();
            this.kbHandler = new KeyboardHandler();
            // The double-click time matters only to the mouse, so it is handed straight to the
            // MouseHandler.
            this.mouseHandler = new MouseHandler(doubleClickTime);
        }

        #region Bind/Unbind
        #region Common
        public void Bind(IEnumerable<ButtonOrKey> bindings, Enum cursorType, InputEvents inputEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            // Convert.ToInt32 takes the enum's underlying value, so a cursor-type member whose
            // value is 2 binds as cursor type 2.
            Bind(bindings, Convert.ToInt32(cursorType), inputEvent, callback, shift, control, argument);
        }
        /// <summary>
        /// Routes each entry by device. An entry whose key is not Keys.None goes to the keyboard
        /// overload with the keyboard part of the converted event. Otherwise, an entry whose button
        /// is not MouseButton.None goes to the mouse overload with the mouse part. Entries with
        /// neither are skipped, and every entry shares the same callback, modifiers and argument.
        /// </summary>
        public void Bind(IEnumerable<ButtonOrKey> bindings, int cursorType, InputEvents inputEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            foreach (var cb in bindings)
            {
                if (cb.Key != Keys.None)
                    Bind(cb.Key, cursorType, ((InputEvent)inputEvent).Key.Value, callback, shift, control, argument);

                else if (cb.Button != MouseButton.None)
                    Bind(cb.Button, cursorType, ((InputEvent)inputEvent).Mouse.Value, callback, shift, control, argument); 
            }
        }
        #endregion

        #region Mouse
        public void Bind(MouseButton button, Enum cursorType, MouseEvent mouseEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            Bind(button, Convert.ToInt32(cursorType), mouseEvent, callback, shift, control, argument);
        }

        public void Bind(MouseButton button, int cursorType, MouseEvent mouseEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            // Passing MouseInput means each event of this binding comes back through the lookup in
            // this class. When the handler returns null, nothing is recorded here.
            var mc = mouseHandler.Bind(button, cursorType, mouseEvent, shift, control, MouseInput);

            if (mc != null)
            {
                var combi_b = mc.Value;

                InputCombination combi = new InputCombination(new ButtonOrKey(combi_b.Button), combi_b.CursorType, combi_b.Shift,
                 combi_b.Control, new InputEvent(combi_b.Event));

                // Rebinding is allowed: the warning is logged and the indexer below replaces the
                // earlier callback and argument.
                if (registeredEvents.ContainsKey(combi))
                {
                    Dev.WriteLine(IO.LogType.Warning, "Input combination '{0}' rebound without being unbound first!", combi);
                }
                registeredEvents[combi] = new InputRegistration(new InputEvent(combi_b.Event), callback, argument);
            }
        }

        public void Unbind(MouseButton button, Enum cursorType, MouseEvent mouseEvent, bool shift = false, bool control = false)
        {
            Unbind(button, Convert.ToInt32(cursorType), mouseEvent, shift, control);
        }

        public void Unbind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift = false, bool control = false)
        {
            var mc = mouseHandler.Unbind(button, cursorType, mouseEvent, shift, control);

            if (mc != null)
            {
                var combi_b = mc.Value;
                InputCombination combi = new InputCombination(new ButtonOrKey(combi_b.Button), combi_b.CursorType, combi_b.Shift,
                 combi_b.Control, new InputEvent(combi_b.Event));

                // When the combination is missing here, this method returns after the warning
                // without calling Remove.
                if (!registeredEvents.ContainsKey(combi))
                {
                    Dev.WriteLine(IO.LogType.Warning, "Input combination '{0}' unbound without being bound first!", combi);
                    return;
                }

                registeredEvents.Remove(combi);
            }
        }
        #endregion

        #region Keyboard
        public void Bind(Keys key, Enum cursorType, KeyboardEvent kbEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            Bind(key, Convert.ToInt32(cursorType), kbEvent, callback, shift, control, argument);
        }

        public void Bind(Keys key, int cursorType, KeyboardEvent kbEvent, InputCallback callback, bool shift = false, bool control = false, Enum argument = null)
        {
            // KeyboardHandler calls KeyboardInput with its stored combination for bindings whose
            // cursor type matches the current one or is 0 or less, so the lookup uses the cursor
            // type bound here.
            var mc = kbHandler.Bind(key, cursorType, kbEvent, shift, control, KeyboardInput);

            if (mc != null)
            {
                KeyCombination combi_b = mc.Value;
                InputCombination combi = new InputCombination(new ButtonOrKey(combi_b.Key), combi_b.CursorType, combi_b.Shift,
                    combi_b.Control, new InputEvent(combi_b.Event));

                // As for the mouse, a second Bind of the same combination logs a warning and then
                // overwrites the stored callback and argument.
                if (registeredEvents.ContainsKey(combi))
                {
                    Dev.WriteLine(IO.LogType.Warning, "Input combination '{0}' rebound without being unbound first!", combi);
                }
                registeredEvents[combi] = new InputRegistration(new InputEvent(combi_b.Event), callback, argument);
            }
        }

        public void Unbind(Keys key, Enum cursorType, KeyboardEvent kbEvent, bool shift = false, bool control = false)
        {
            Unbind(key, Convert.ToInt32(cursorType), kbEvent, shift, control);
        }

        public void Unbind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift = false, bool control = false)
        {
            var mc = kbHandler.Unbind(key, cursorType, kbEvent, shift, control);

            if (mc != null)
            {
                var combi_b = mc.Value;

                InputCombination combi = new InputCombination(new ButtonOrKey(combi_b.Key), combi_b.CursorType, combi_b.Shift,
                 combi_b.Control, new InputEvent(combi_b.Event));

                if (!registeredEvents.ContainsKey(combi))
                {
                    Dev.WriteLine(IO.LogType.Warning, "Input combination '{0}' unbound without being bound first!", combi);
                }

                // This line is reached even after the warning; on a missing key Remove returns
                // false and changes nothing.
                registeredEvents.Remove(combi);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Turns on any-key mode on both devices with AnyKeyInput as the shared callback. In
        /// KeyboardHandler, this mode takes the place of the bound callbacks until a newly pressed
        /// key arrives.
        /// </summary>
        public void AnyKey(AnyKeyCallback callBack)
        {
            anyKeyFunc = callBack;
            kbHandler.AnyKey(AnyKeyInput);
            mouseHandler.AnyKey(AnyKeyInput);
        }

        private void AnyKeyInput(TimeSpan totalGameTime, ButtonOrKey input)
        {
            // Turns the mode off on both handlers, so the first input from either device also ends
            // it on the other.
            kbHandler.DisableAnyKey();
            mouseHandler.DisableAnyKey();

            if(anyKeyFunc != null)
                anyKeyFunc(totalGameTime, input);
        }

        private void MouseInput(TimeSpan totalGameTime, MouseCombination mouse, MouseInfo info)
        {
            InputCombination combi = new InputCombination(mouse);
            // The key is built from the combination the MouseHandler hands back. A miss only logs
            // a warning and calls no callback.
            if (registeredEvents.ContainsKey(combi))
            {
                InputRegistration registration = registeredEvents[combi];
                // EventType holds the argument given to Bind and is passed as the callback's last
                // parameter.
                registration.Callback(totalGameTime, combi, info, registration.EventType);
            }
            else
            {
                string MSG = "Received mouse input '" +
                            combi + "' but InputHandler has no corresponding registered event.";

                Dev.WriteLine(IO.LogType.Warning, MSG);
            }
        }

        private void KeyboardInput(TimeSpan totalGameTime, KeyCombination keyboard)
        {
            InputCombination combi = new InputCombination(keyboard);
            if (registeredEvents.ContainsKey(combi))
            {
                InputRegistration registration = registeredEvents[combi];
                // Keyboard events carry no mouse data, so null is passed where mouse callbacks get
                // the MouseInfo.
                registration.Callback(totalGameTime, combi, null, registration.EventType);
            }
            else
            {
                string MSG = "Received keyboard input '" +
                            combi + "' but InputHandler has no corresponding registered event.";

                Dev.WriteLine(IO.LogType.Warning, MSG);
            }
        }

        /// <summary>
        /// Clears all three maps together so that no sub-handler keeps a binding this class no
        /// longer holds.
        /// </summary>
        public void ClearBinds()
        {
            kbHandler.ClearBinds();
            mouseHandler.ClearBinds();
            registeredEvents.Clear();
        }

        #region Properties
        /// <summary>
        /// Read through to the MouseHandler; Viewport below is likewise stored there and not in
        /// this class.
        /// </summary>
        public MouseInfo MouseInfo { get { return mouseHandler.MouseInfo; } }
        public KeyboardHandler Keyboard { get { return kbHandler; } }
        public MouseHandler Mouse { get { return mouseHandler; } }

        public Viewport Viewport
        {
            get { return mouseHandler.Viewport; }
            set { mouseHandler.Viewport = value; }
        }

        #endregion
    }
}
