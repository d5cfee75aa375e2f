/*
 * A full-screen, always-on-top widget that captures clicks over an equip window so a caller can
 * pick one item slot. Start stores the callbacks and filters, then shows the widget. Show runs
 * Init, which stretches the widget over the screen, adds it to the GUI and disables visible filled
 * slots that fail the filters, recording them in DisabledSlots. A click over a qualifying named
 * slot goes to the click callback. A click elsewhere, or a right-button release, calls
 * equipWindow.StopCapture and then the cancel callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI {
    public class EquipWindowClickCapturer : Widget{

        private EquipWindow equipWindow;
        private Microsoft.Xna.Framework.Input.MouseState lastMouseState;
        private Action<ItemSlot> click;
        private Action cancel;
        private bool allowEquipClicks;
        private Func<ItemSlot, bool> isEligibleItem;
        private List<ItemSlot> disabledSlots = new List<ItemSlot>();

        /// <summary>
        /// The 1x1 area is only a placeholder; Init resizes the widget to the whole screen each
        /// time it is shown.
        /// </summary>
        public EquipWindowClickCapturer(EquipWindow equipWindow) : base(0, 0, 1, 1) {
            this.equipWindow = equipWindow;
            this.AlwaysOnTop = true;
            this.Hide(false);
        }

        public override bool Hide(){
            return base.Hide(false);
        }

        public void Start(Action<ItemSlot> click, Action cancel = null, bool allowEquipClicks = true, Func<ItemSlot, bool> isEligibleItem = null) {
            this.click = click;
            this.cancel = cancel;
            this.allowEquipClicks = allowEquipClicks;
            this.isEligibleItem = isEligibleItem;
            this.Show();
        }

        public override bool Show() {
            this.Init();
            return base.Show(false);
        }

        /// <summary>
        /// The list is cleared first so DisabledSlots holds only what this capture disabled. Slots
        /// already disabled, or holding no item, are skipped and so never added.
        /// </summary>
        private void Init() {
            this.disabledSlots.Clear();
            this.SetWindowArea(new Rectangle(0, 0, Engine.GUI.ScreenWidth, Engine.GUI.ScreenHeight));
            
            Engine.GUI.Add(this);
            foreach (var child in equipWindow.Children) {
                if (child.Visible) {
                    ItemSlot slot = child as ItemSlot;
                    if (slot != null && !slot.IsDisabled && slot.Item != null) {
                        // For example, with allowEquipClicks false, a filled equipment slot is
                        // disabled even when isEligibleItem would accept it.
                        if ((slot.SlotType == ItemSlotType.Equipment && !allowEquipClicks) || (isEligibleItem != null && !isEligibleItem(slot))) {
                            slot.Disable();
                            disabledSlots.Add(slot);
                        }
                    }
                }
            }
        }

        public override Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle clipRect, ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible = true) {
            Microsoft.Xna.Framework.Input.MouseState state = Engine.GUI.Mouse;
            // ClickThrough also stays false in the frame a button is released, because
            // lastMouseState still shows it pressed, so this widget still receives that release.
            if (state.LeftButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed && Engine.GUI.Mouse.RightButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed && lastMouseState.LeftButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed && lastMouseState.RightButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed) {
                this.ClickThrough = true;
            } else {
                this.ClickThrough = false;
            }
            lastMouseState = Engine.GUI.Mouse;
            return base.UpdateAll(currentTime, x, y, clipRect, ref handleMouse, ref handleScroll, ref handleHover, parentVisible);
        }

        /// <summary>
        /// A hit calls click without stopping the capture; a miss ends the capture and then runs
        /// cancel.
        /// </summary>
        public override void Click() {
            base.Click();
            var slot = this.GetSlot();
            if (slot != null) {
                if (click != null) {
                    click(slot);
                }
            } else {
                equipWindow.StopCapture();
                if (cancel != null){
                    cancel();
                }
            }
        }
        
        protected override void MouseUp(int x, int y, MouseButton button) {
            // A right click cancels the capture
            base.MouseUp(x, y, button);
            if (button == MouseButton.Right) {
                equipWindow.StopCapture();
                if (cancel != null) {
                    cancel();
                }
            }
        }

        /// <summary>
        /// Hit-tests the current mouse position against the window's named ItemSlots. Keys starting
        /// with "slot" always qualify, and keys starting with "equip" qualify only when
        /// allowEquipClicks is set. The first match in NamedChildren order is returned, or null if
        /// nothing matches.
        /// </summary>
        private ItemSlot GetSlot() {
            var mState = Engine.GUI.Mouse;
            var xPos = mState.X;
            var yPos = Engine.GUI.Mouse.Y;
            foreach (var pair in equipWindow.NamedChildren) {
                var child = pair.Value;
                if (child is ItemSlot) {
                    if (pair.Key.StartsWith("slot") || (allowEquipClicks && pair.Key.StartsWith("equip"))) {
                        var area = (child as ItemSlot).GetScreenArea();
                        if (area.Contains(xPos, yPos)) {
                            return child as ItemSlot;
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the live list itself, which the next Show clears and refills.
        /// </summary>
        public List<ItemSlot> DisabledSlots{
            get {
                return disabledSlots;
            }
        }
    }
}
