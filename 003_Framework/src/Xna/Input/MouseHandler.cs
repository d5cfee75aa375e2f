using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.IO;

namespace Galsavel.Framework.Xna.Input
{
    /// <summary>
    /// Handles all the mouse functionality.
    /// </summary>
    public class MouseHandler
    {
        private static bool leftHandedMode;
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(int nIndex);

        public static bool FlipMouseButtons { get; set; }
        
        private Dictionary<MouseCombination, MouseRegistration> registeredButtons = new Dictionary<MouseCombination, MouseRegistration>();
        KeyboardState keyboardState;
        MouseState lastMouseState;
        bool engineWasActive;
        bool discardNextClick;
        TimeSpan lastClickTime = TimeSpan.Zero;
        Dictionary<MouseButton, bool> isHeldDown;
        Dictionary<MouseButton, bool> overrideHeldDown;
        TimeSpan doubleClickTime;

        MouseInfo mouseInfo;
        bool mouseStateDirty = true;

        Viewport viewport;

        bool anyKey;
        AnyKeyCallback anyKeyFunc;

        /// <summary>
        /// Creates a new instance of MouseHandler.
        /// </summary>
        /// <param name="doubleClickTime">Maximum interval between two clicks.</param>
        public MouseHandler(TimeSpan doubleClickTime)
        {
            this.engineWasActive = true;

            isHeldDown = new Dictionary<MouseButton, bool>();
            isHeldDown[MouseButton.LMB] = false;
            isHeldDown[MouseButton.MMB] = false;
            isHeldDown[MouseButton.RMB] = false;
            isHeldDown[MouseButton.MouseButton4] = false;
            isHeldDown[MouseButton.MouseButton5] = false;

            overrideHeldDown = new Dictionary<MouseButton, bool>();
            overrideHeldDown[MouseButton.LMB] = false;
            overrideHeldDown[MouseButton.MMB] = false;
            overrideHeldDown[MouseButton.RMB] = false;
            overrideHeldDown[MouseButton.MouseButton4] = false;
            overrideHeldDown[MouseButton.MouseButton5] = false;

            this.doubleClickTime = doubleClickTime;
        }

        static MouseHandler()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) // only check if the OS is Windows, since the code is P/Invoke
                {
                    leftHandedMode = GetSystemMetrics(23) != 0; //isLeftHanded = SwapMouseButton == TRUE
                }
                else
                {
                    leftHandedMode = false;
                }
            }
            catch (Exception e) { Dev.WriteLine(LogType.Warning, "Error while detecting left handed mode: " + e.Message); }
        }

        /// <summary>
        /// Registers a mouse button combination without shift/ctrl modifiers.
        /// </summary>
        /// <param name="button">Button that triggers the callback.</param>
        /// <param name="cursorType">Type of cursor for which the callback applies. Use -1 to ignore.</param>
        /// <param name="mouseEvent">Mouse event that triggers the callback.</param>
        /// <param name="callback">Callback to invoke.</param>
        public void Bind(MouseButton button, int cursorType, MouseEvent mouseEvent, MouseCallback callback)
        {
            this.Bind(button, cursorType, mouseEvent, false, false, callback);
        }

        /// <summary>
        /// Registers a mouse button.
        /// If the same combination is registered twice, the second one overwrites the first.
        /// </summary>
        /// <param name="button">Which mouse button will trigger the event.</param>
        /// <param name="cursorType">Using whith which cursorType (-1 if not cursor specific)</param>
        /// <param name="mouseEvent">Which mouse event has to happen.</param>
        /// <param name="shift">Is the state of the shift key relevant?</param>
        /// <param name="control">Is the state of the ctrl key relevant?</param>
        /// <param name="callback">Callback to invoke when triggered.</param>
        /// <returns>
        ///     A <see cref="MouseCombination" />
        ///     Located combination if the combination was valid a null if the combination itself wasn't
        /// </returns>
        public MouseCombination? Bind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift, bool control, MouseCallback callback)
        {
            MouseCombination combi = this.CombiFrom(button, cursorType, mouseEvent, shift, control);

            if (registeredButtons.ContainsKey(combi) && combi.Button != MouseButton.ScrollUp && combi.Button != MouseButton.ScrollDown)
            {
                Dev.WriteLine(LogType.Warning, "Mouse combination '{0}' rebound without being unbound first!", combi);
            }

            registeredButtons[combi] = new MouseRegistration(combi.Event, callback);
            return combi;
        }
        
        /// <summary>
        /// Unregisters a registered mouse button combination.
        /// </summary>
        /// <param name="button">Button that triggers the callback.</param>
        /// <param name="cursorType">Type of cursor for which the callback applies. Use -1 to ignore.</param>
        /// <param name="mouseEvent">Mouse event that triggers the callback.</param>
        /// <param name="shift">Does the shift key need to be pressed?</param>
        /// <param name="control">Does the ctrl key need to be pressed?</param>
        public MouseCombination? Unbind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift = false, bool control = false)
        {
            MouseCombination combi = this.CombiFrom(button, cursorType, mouseEvent, shift, control);

            if (!registeredButtons.ContainsKey(combi))
            {
                Dev.WriteLine(LogType.Warning, "Mouse combination '{0}' unbound without being bound first!", combi);
                return null;
            }

            registeredButtons.Remove(combi);
            return combi;
        }

        /// <summary>
        /// Calls the callback function with the first key/button pressed.
        /// </summary>
        /// <param name="callBack">Callback to invoke.</param>
        public void AnyKey(AnyKeyCallback callBack)
        {
            this.anyKey = true;
            this.anyKeyFunc = callBack;
        }

        /// <summary>
        /// Creates a MouseCombination object out of the given parameters.
        /// </summary>
        /// <param name="button">Button that triggers the callback.</param>
        /// <param name="cursorType">Type of cursor for which the callback applies. Use -1 to ignore.</param>
        /// <param name="mouseEvent">Mouse event that triggers the callback.</param>
        /// <param name="shift">Does the shift key need to be pressed?</param>
        /// <param name="control">Does the ctrl key need to be pressed?</param>
        /// <returns>New MouseCombination for the specified parameters.</returns>
        private MouseCombination CombiFrom(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift = false, bool control = false)
        {

            MouseCombination combi = new MouseCombination(button, cursorType, shift, control, mouseEvent);
            return combi;
        }

        public void HandleEvents(TimeSpan totalGameTime, Enum cursorType, bool isActive,
                                 bool guiHasFocus = false, Point? mousePos = null)
        {
            this.HandleEvents(totalGameTime, Convert.ToInt32(cursorType), isActive, guiHasFocus, mousePos);
        }

        /// <summary>
        /// Should be called every frame (in Update()). Handles all mouse events.
        /// </summary>
        /// <param name="totalGameTime">Timer from the game services.</param>
        /// <param name="cursorIndex">Index of the current cursor type. Should be an int, but can be passed as an enum.</param>
        /// <param name="isActive">Based on Game.IsActive.</param>
        /// <param name="guiHasFocus">Is somewhere where the mouse can act right now?</param>
        public void HandleEvents(TimeSpan totalGameTime, int cursorIndex, bool isActive,
                                 bool guiHasFocus = false, Point? mousePos = null)
        {
            bool shouldDiscardNextClick = false;

            // If the game is not active, don't do anything (only remember that fact)
            if (!isActive)
            {
                this.engineWasActive = false;
                return;
            }

            // If we just got active, always discard the next single click (this clicks caused the reactivation)
            if (isActive && !engineWasActive)
                discardNextClick = true;

            // Handle double click (double click only makes sense with the LMB)
            bool isDoubleClick = false;

            mouseState = Mouse.GetState().Flip();

            if(mousePos != null)
                mouseState = mouseState.SetPosition(mousePos.Value.X, mousePos.Value.Y); // ignore actual mouse position

            keyboardState = Keyboard.GetState();

            Dictionary<MouseEvent, MouseButton> eventsDone = new Dictionary<MouseEvent, MouseButton>();
            
            if (mouseState.LeftButton == ButtonState.Released)  overrideHeldDown[MouseButton.LMB] = false;
            if (mouseState.MiddleButton == ButtonState.Released)  overrideHeldDown[MouseButton.MMB] = false;
            if (mouseState.RightButton == ButtonState.Released) overrideHeldDown[MouseButton.RMB] = false;
            if (mouseState.XButton1 == ButtonState.Released) overrideHeldDown[MouseButton.MouseButton4] = false;
            if (mouseState.XButton2 == ButtonState.Released) overrideHeldDown[MouseButton.MouseButton5] = false;

            // If any key shall be triggered, prevent all other triggers
            if (anyKey)
            {
                if ((mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                 || (mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released)
                 || (mouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released)
                 || (mouseState.ScrollWheelValue != lastMouseState.ScrollWheelValue)
                 || (mouseState.XButton1 == ButtonState.Pressed && lastMouseState.XButton1 == ButtonState.Released)
                 || (mouseState.XButton2 == ButtonState.Pressed && lastMouseState.XButton2 == ButtonState.Released))
                {
                    if (!discardNextClick)
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.LMB));
                        }
                        else if (mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.RMB));
                        }
                        else if (mouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.MMB));
                        }
                        else if (mouseState.XButton1 == ButtonState.Pressed && lastMouseState.XButton1 == ButtonState.Released)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.MouseButton4));
                        }
                        else if (mouseState.XButton2 == ButtonState.Pressed && lastMouseState.XButton2 == ButtonState.Released)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.MouseButton5));
                        }
                        else if (mouseState.ScrollWheelValue > lastMouseState.ScrollWheelValue)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.ScrollUp));
                        }
                        else if (mouseState.ScrollWheelValue < lastMouseState.ScrollWheelValue)
                        {
                            HandleAnyKey(totalGameTime, new ButtonOrKey(MouseButton.ScrollDown));
                        }
                    }
                    else
                    {
                        // eat it up
                        shouldDiscardNextClick = true;
                    }
                }
            }
            // Else, perform all regular mouse functions
            else
            {
                if ((this.mouseState.LeftButton == ButtonState.Pressed) && (this.lastMouseState.LeftButton == ButtonState.Released))
                {
                    if ((totalGameTime - this.lastClickTime) <= doubleClickTime)
                    {
                        isDoubleClick = true;
                        this.lastClickTime = TimeSpan.Zero;
                    }
                    else
                    {
                        this.lastClickTime = totalGameTime;
                    }
                }

                foreach (MouseCombination currentCombi in registeredButtons.Keys)
                {
                    bool wasFound = false;
                    MouseCombination combi = currentCombi;

                    // Handle scroll wheel
                    if (combi.Button == MouseButton.ScrollUp || combi.Button == MouseButton.ScrollDown)
                    {
                        if (combi.Event == MouseEvent.CLICK_DOWN || combi.Event == MouseEvent.HOLD_UP)
                        {
                            wasFound = this.CombiNoScroll(combi);
                        }
                        else
                        {
                            wasFound = this.CombiScroll(combi);
                        }
                    }
                    // Single combination
                    else
                    {
                        switch (registeredButtons[combi].Event)
                        {
                            case MouseEvent.CLICK_DOWN:
                                wasFound = CombiClickDown(combi);
                                break;
                            case MouseEvent.CLICK_UP:
                                wasFound = CombiClickUp(combi);
                                break;
                            case MouseEvent.HOLD_DOWN:
                                wasFound = CombiHoldDown(combi);
                                break;
                            case MouseEvent.HOLD_UP:
                                wasFound = CombiHoldUp(combi);
                                break;
                            case MouseEvent.DOUBLE_CLICK:
                                wasFound = isDoubleClick;
                                break;
                        }
                    }

                    if (wasFound)
                    {
                        bool isCorrectCursor = (combi.CursorType == cursorIndex);

                        if (isCorrectCursor || combi.CursorType <= 0)
                        {
                            if (!eventsDone.Keys.Contains(registeredButtons[combi].Event))
                            {
                                if (!discardNextClick && !guiHasFocus)
                                {
                                    registeredButtons[combi].Callback(totalGameTime, combi, MouseInfo);
                                    eventsDone[registeredButtons[combi].Event] = combi.Button;
                                }
                                else
                                {
                                    if (combi.Event == MouseEvent.HOLD_DOWN)
                                        overrideHeldDown[combi.Button] = true;
                                    shouldDiscardNextClick = true;
                                }
                            }
                        }
                    }
                    
                    if (wasFound && registeredButtons[combi].Event == MouseEvent.CLICK_DOWN)
                        shouldDiscardNextClick = true;
                }

                SetHeldDown();
            }
            
            this.lastMouseState = this.mouseState;
            this.engineWasActive = isActive;

            if(shouldDiscardNextClick)
                this.discardNextClick = false;
        }
        
        /// <summary>
        /// Handles an anyKey press.
        /// </summary>
        private void HandleAnyKey(TimeSpan totalGameTime, ButtonOrKey input)
        {
            this.anyKey = false;
            if (anyKeyFunc != null)
                anyKeyFunc(totalGameTime, input);
        }

        /// <summary>
        /// Disables any key, reverting everything else as normal.
        /// This should be only called right after the AnyKey callback, in the driven function itself.
        /// </summary>
        public void DisableAnyKey()
        {
            anyKey = false;
        }
        
        /// <summary>
        /// Sets the internal dictionary of bool values that regulates the isDown* properties.
        /// </summary>
        private void SetHeldDown()
        {
            isHeldDown[MouseButton.LMB] = CombiHoldDown(new MouseCombination(MouseButton.LMB, 0, false, false,
                                                                                 MouseEvent.NONE));
            isHeldDown[MouseButton.MMB] = CombiHoldDown(new MouseCombination(MouseButton.MMB, 0, false, false,
                                                                                 MouseEvent.NONE));
            isHeldDown[MouseButton.RMB] = CombiHoldDown(new MouseCombination(MouseButton.RMB, 0, false, false,
                                                                                 MouseEvent.NONE));
            isHeldDown[MouseButton.MouseButton4] = CombiHoldDown(new MouseCombination(MouseButton.MouseButton4, 0, false, false,
                                                                                 MouseEvent.NONE));
            isHeldDown[MouseButton.MouseButton5] = CombiHoldDown(new MouseCombination(MouseButton.MouseButton5, 0, false, false,
                                                                                 MouseEvent.NONE));
        }

        /// <summary>
        /// Checks if one mouse combi was pressed.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiClickDown(MouseCombination combi)
        {
            if (combi.Button == MouseButton.LMB)
                return (this.mouseState.LeftButton == ButtonState.Pressed) && (this.lastMouseState.LeftButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control) && !isHeldDown[MouseButton.LMB]);
            if (combi.Button == MouseButton.RMB)
                return (this.mouseState.RightButton == ButtonState.Pressed) && (this.lastMouseState.RightButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control) && !isHeldDown[MouseButton.RMB]);
            if (combi.Button == MouseButton.MMB)
                return (this.mouseState.MiddleButton == ButtonState.Pressed) && (this.lastMouseState.MiddleButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control) && !isHeldDown[MouseButton.MMB]);
            if (combi.Button == MouseButton.MouseButton4)
                return (this.mouseState.XButton1 == ButtonState.Pressed) && (this.lastMouseState.XButton1 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control) && !isHeldDown[MouseButton.MouseButton4]);
            if (combi.Button == MouseButton.MouseButton5)
                return (this.mouseState.XButton2 == ButtonState.Pressed) && (this.lastMouseState.XButton2 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control) && !isHeldDown[MouseButton.MouseButton5]);
            return false;
        }

        /// <summary>
        /// Checks if one mouse combi was released.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiClickUp(MouseCombination combi)
        {
            if (combi.Button == MouseButton.LMB)
                return (this.mouseState.LeftButton == ButtonState.Released) && (this.lastMouseState.LeftButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.RMB)
                return (this.mouseState.RightButton == ButtonState.Released) && (this.lastMouseState.RightButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MMB)
                return (this.mouseState.MiddleButton == ButtonState.Released) && (this.lastMouseState.MiddleButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MouseButton4)
                return (this.mouseState.XButton1 == ButtonState.Released) && (this.lastMouseState.XButton1 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MouseButton5)
                return (this.mouseState.XButton2 == ButtonState.Released) && (this.lastMouseState.XButton2 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            return false;
        }

        /// <summary>
        /// Checks if one mouse combi was being pressed.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiHoldDown(MouseCombination combi)
        {
            if (combi.Button == MouseButton.LMB)
                return (this.mouseState.LeftButton == ButtonState.Pressed) && (this.lastMouseState.LeftButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)) && !overrideHeldDown[MouseButton.LMB];
            if (combi.Button == MouseButton.RMB)
                return (this.mouseState.RightButton == ButtonState.Pressed) && (this.lastMouseState.RightButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)) && !overrideHeldDown[MouseButton.RMB];
            if (combi.Button == MouseButton.MMB)
                return (this.mouseState.MiddleButton == ButtonState.Pressed) && (this.lastMouseState.MiddleButton == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)) && !overrideHeldDown[MouseButton.MMB];
            if (combi.Button == MouseButton.MouseButton4)
                return (this.mouseState.XButton1 == ButtonState.Pressed) && (this.lastMouseState.XButton1 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)) && !overrideHeldDown[MouseButton.MouseButton4];
            if (combi.Button == MouseButton.MouseButton5)
                return (this.mouseState.XButton2 == ButtonState.Pressed) && (this.lastMouseState.XButton2 == ButtonState.Pressed) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)) && !overrideHeldDown[MouseButton.MouseButton5];
            return false;
        }

        /// <summary>
        /// Checks if one mouse combi is not being pressed anymore.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiHoldUp(MouseCombination combi)
        {
            if (combi.Button == MouseButton.LMB)
                return (this.mouseState.LeftButton == ButtonState.Released) && (this.lastMouseState.LeftButton == ButtonState.Released) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.RMB)
                return (this.mouseState.RightButton == ButtonState.Released) && (this.lastMouseState.RightButton == ButtonState.Released) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MMB)
                return (this.mouseState.MiddleButton == ButtonState.Released) && (this.lastMouseState.MiddleButton == ButtonState.Released) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MouseButton4)
                return (this.mouseState.XButton1 == ButtonState.Released) && (this.lastMouseState.XButton1 == ButtonState.Released) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            if (combi.Button == MouseButton.MouseButton5)
                return (this.mouseState.XButton2 == ButtonState.Released) && (this.lastMouseState.XButton2 == ButtonState.Released) &&
                       (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control));
            return false;
        }

        /// <summary>
        /// Checks if a scroll event happened.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiScroll(MouseCombination combi)
        {
            if (((combi.Button == MouseButton.ScrollUp && this.mouseState.ScrollWheelValue > this.lastMouseState.ScrollWheelValue)
                || (combi.Button == MouseButton.ScrollDown && this.mouseState.ScrollWheelValue < this.lastMouseState.ScrollWheelValue))
                    && (this.CheckShift(combi.Shift)) && (this.CheckControl(combi.Control)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if no scroll event happened.
        /// </summary>
        /// <param name="combi">Combination to check.</param>
        /// <returns>Is the combination valid?</returns>
        private bool CombiNoScroll(MouseCombination combi)
        {
            return this.mouseState.ScrollWheelValue == this.lastMouseState.ScrollWheelValue;
        }

        /// <summary>
        /// Checks the shift key on validity.
        /// </summary>
        /// <param name="shift">Is the shift key relevant?</param>
        /// <returns>Is the combination valid?</returns>
        public bool CheckShift(bool shift)
        {
            if (!shift)
            {
                return true;
            }

            return (shift == keyboardState.IsKeyDown(Keys.LeftShift) || shift == keyboardState.IsKeyDown(Keys.RightShift));
        }

        /// <summary>
        /// Checks the control key on validity.
        /// </summary>
        /// <param name="control">Is the control key relevant?</param>
        /// <returns>Is the combination valid?</returns>
        public bool CheckControl(bool control)
        {
            if (!control)
            {
                return true;
            }

            return (control == keyboardState.IsKeyDown(Keys.LeftControl) || control == keyboardState.IsKeyDown(Keys.RightControl));
        }

        /// <summary>
        /// Clears all the registered mouse buttons.
        /// </summary>
        public void ClearBinds()
        {
            this.registeredButtons.Clear();
        }

        /// <summary>
        /// Allows to simulate the release of a button.
        /// Should be used e.g. when a new window is showed to allow the input
        /// methods in that window not to notice incorrectly that the user is holding a button while in the new window.
        /// </summary>
        /// <param name="button">The mouse button to simulate to be released.</param>
        public void UnsetButton(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.LMB:
                    lastMouseState = new MouseState(lastMouseState.X, lastMouseState.Y, lastMouseState.ScrollWheelValue, ButtonState.Released, 
                        lastMouseState.MiddleButton, lastMouseState.RightButton, lastMouseState.XButton1, lastMouseState.XButton2);
                    mouseState = new MouseState(mouseState.X, mouseState.Y, mouseState.ScrollWheelValue, ButtonState.Released, 
                        mouseState.MiddleButton, mouseState.RightButton, mouseState.XButton1, mouseState.XButton2);
                    break;
                case MouseButton.RMB:
                    lastMouseState = new MouseState(lastMouseState.X, lastMouseState.Y, lastMouseState.ScrollWheelValue, lastMouseState.LeftButton,
                        lastMouseState.MiddleButton, ButtonState.Released, lastMouseState.XButton1, lastMouseState.XButton2);
                    mouseState = new MouseState(mouseState.X, mouseState.Y, mouseState.ScrollWheelValue, mouseState.LeftButton,
                        mouseState.MiddleButton, ButtonState.Released, mouseState.XButton1, mouseState.XButton2);
                    break;
                case MouseButton.MMB:
                    lastMouseState = new MouseState(lastMouseState.X, lastMouseState.Y, lastMouseState.ScrollWheelValue, lastMouseState.LeftButton,
                        ButtonState.Released, lastMouseState.RightButton, lastMouseState.XButton1, lastMouseState.XButton2);
                    mouseState = new MouseState(mouseState.X, mouseState.Y, mouseState.ScrollWheelValue, mouseState.LeftButton,
                        ButtonState.Released, mouseState.RightButton, mouseState.XButton1, mouseState.XButton2);
                    break;
                case MouseButton.MouseButton4:
                    lastMouseState = new MouseState(lastMouseState.X, lastMouseState.Y, lastMouseState.ScrollWheelValue, lastMouseState.LeftButton,
                        lastMouseState.MiddleButton, lastMouseState.RightButton, ButtonState.Released, lastMouseState.XButton2);
                    mouseState = new MouseState(mouseState.X, mouseState.Y, mouseState.ScrollWheelValue, mouseState.LeftButton,
                        mouseState.MiddleButton, mouseState.RightButton, ButtonState.Released, mouseState.XButton2);
                    break;
                case MouseButton.MouseButton5:
                    lastMouseState = new MouseState(lastMouseState.X, lastMouseState.Y, lastMouseState.ScrollWheelValue, lastMouseState.LeftButton,
                        lastMouseState.MiddleButton, lastMouseState.RightButton, lastMouseState.XButton1, ButtonState.Released);
                    mouseState = new MouseState(mouseState.X, mouseState.Y, mouseState.ScrollWheelValue, mouseState.LeftButton,
                        mouseState.MiddleButton, mouseState.RightButton, mouseState.XButton1, ButtonState.Released);
                    break;
                default:
                    break;
            }
        }

        public MouseInfo MouseInfo
        {
            get
            {
                if (mouseStateDirty)
                {
                    mouseStateDirty = false;
                    mouseInfo = new MouseInfo(mouseState.ScrollWheelValue - lastMouseState.ScrollWheelValue,
                                              mouseState.X - viewport.X, mouseState.Y - viewport.Y);
                }
                return mouseInfo;
            }
        }
        
        private MouseState mouseState
        {
            get { return _mouseState; }
            set
            {
                _mouseState = value;
                mouseStateDirty = true;
            }
        }
        private MouseState _mouseState;

        public MouseState MouseState { get { return mouseState; } }

        public Viewport Viewport { get { return viewport; } set { viewport = value; } }

        public static bool LeftHandedMode { get { return leftHandedMode; } }

        public bool DiscardNextClick { get { return discardNextClick; } set { discardNextClick = value; } }
    }
}
