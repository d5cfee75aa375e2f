/*
 * Lays out twelve item slots in a horizontal bar centred on the widget's own x position, and binds
 * slot i to the input Ability1 + i. A collapsed flag chooses between showing every slot and
 * showing only the slots that hold an item. SwitchState lays out the opposite state and flips the
 * flag, and the static UpdateState flag asks the next Update to rebuild the current layout.
 * Activate and Use drive a short-lived active state that the child slots read each frame. A
 * context menu switches one chosen slot between using and throwing its item, and SaveToXml and
 * LoadFromXml keep one XML child per slot, in slot order.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using MidBoss.Entities.Abilities;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Label = Galsavel.Framework.Xna.GUI.Widgets.Label;

namespace MidBoss.GUI
{
    public class ItemQuickbar : Widget
    {
        /// <summary>
        /// Gap in pixels between neighbouring slots, used by the constructor's first layout and by
        /// both SwitchState layouts.
        /// </summary>
        private int padding = 2;
        /// <summary>
        /// Static, so one request is shared by every quickbar; a slot sets it after a right-click
        /// clear, and the next Update consumes it.
        /// </summary>
        public static bool UpdateState = false;
        private Galsavel.Framework.Xna.Fonts.Font bindFont = null;
        private ItemShortcut[] shortcuts;
        /// <summary>
        /// True means only slots holding an item are shown; it starts false, but the constructor's
        /// SwitchState call leaves it true.
        /// </summary>
        private bool collapsed = false;
        /// <summary>
        /// active makes enabled child slots highlight themselves; activeTmp limits that to a single
        /// Update pass.
        /// </summary>
        private bool active = false;
        private bool activeTmp = false;
        /// <summary>
        /// Snapshots taken by Activate(false) and refreshed in Update, so only presses made after
        /// activation end it.
        /// </summary>
        private KeyboardState lastKbState = new KeyboardState();
        private MouseState lastMouseState = new MouseState();
        private Label modifierLabel;
        private Label explanation;

        private ContextMenu contextMenu;
        /// <summary>
        /// The slot the context menu was last opened for; both menu actions change only this slot.
        /// </summary>
        private ItemShortcut contextShortcut;

        public ItemQuickbar(Galsavel.Framework.Xna.Fonts.Font font, float ptSize, Galsavel.Framework.Xna.Fonts.Font bindFont, int x, int y) : base(x, y, 0, 0)
        {
            Font = font;
            this.bindFont = bindFont;
            FontSize = ptSize;
            EnforceClipping = false;

            // Twelve slots, matching the indices 0 to 11 used by Use and UpdateLabels; the range
            // values themselves are discarded.
            shortcuts = Enumerable.Range(1, 12).Select(i => new ItemShortcut(
                    font, bindFont, FontSize, 0, 0, true
                )).ToArray();

            // Provisional left-to-right layout starting at 0; the SwitchState call below replaces
            // these positions with centred ones.
            int workingX = 0;

            foreach (var shortcut in shortcuts)
            {
                shortcut.SetX(workingX);
                workingX += shortcut.Width + padding;
                AddChild(shortcut);
            }

            // The bar is one slot tall, and the labels below take their height and vertical
            // centring from it.
            SetHeight(shortcuts[0].Height);

            // Placeholder text; UpdateLabels overwrites it from the current key bindings.
            modifierLabel = new Label(
                "Shft+", bindFont, bindFont.DefaultSize, 0, 4, 32, Height
            );

            modifierLabel.ClickThrough = true;
            modifierLabel.TextAlign = TextAlign.BottomRight;
            modifierLabel.EnforceClipping = false;

            AddChild(modifierLabel);

            explanation = new Label(
                "Drag items here from inventory to make shortcuts",
                bindFont
            );

            explanation.ClickThrough = true;
            explanation.EnforceClipping = false;
            // Centred horizontally on the bar's origin and vertically within the bar height.
            explanation.SetPosition(
                -explanation.Width / 2,
                (Height - explanation.Height) / 2
            );
            explanation.FontColor = Color.White * 0.66f;
            AddChild(explanation);

            // Because collapsed is still false, this hides every empty slot, centres the others
            // and leaves collapsed true.
            SwitchState();

            contextMenu = new ContextMenu(Color.Black, Engine.GUI.DefaultFont, 0, false, false);
            contextMenu.BackgroundOpacity = 0.95f;
            contextMenu.CanSpread = false;
            contextMenu.SetGuiManager(Engine.GUI);
            contextMenu.AddMenuItem("Use or equip item", UseOrEquipShortcut);
            contextMenu.AddMenuItem("Throw item", ThrowShortcut);
        }


        /// <summary>
        /// Returns the remembered slot to normal use; does nothing if no slot was recorded or the
        /// slot is empty.
        /// </summary>
        private void UseOrEquipShortcut(Widget source)
        {
            if (contextShortcut == null)
            {
                return;
            }

            if (contextShortcut.Item == null)
            {
                return;
            }

            contextShortcut.Throwing = false;
        }


        /// <summary>
        /// Makes the remembered slot's next click throw its item; ignored when there is no slot or
        /// the slot is empty.
        /// </summary>
        private void ThrowShortcut(Widget source)
        {
            if (contextShortcut == null)
            {
                return;
            }

            if (contextShortcut.Item == null)
            {
                return;
            }

            contextShortcut.Throwing = true;
        }

        public void CloseContextMenu()
        {
            contextMenu.Hide();
        }


        /// <summary>
        /// The slot is recorded before the menu opens because the menu callbacks read it when an
        /// entry is picked.
        /// </summary>
        public void ShowContextMenu(ItemShortcut shortcut)
        {
            contextShortcut = shortcut;
            contextMenu.Show();
        }


        public bool Collapsed
        {
            get
            {
                return collapsed;
            }
        }


        /// <summary>
        /// Slots dereference this in their Update and Click, so it must be assigned before the
        /// bar's children update.
        /// </summary>
        public EquipWindow EquipWindow { get; set; }

        /// <summary>
        /// Applies the layout for the opposite state, then flips collapsed and refreshes the
        /// labels; two calls in a row rebuild the current layout from the slots' present items.
        /// </summary>
        public void SwitchState()
        {
            // The modifier label sits 20 pixels left of the first visible slot's left edge.
            int labelOffset = -20;

            if (collapsed)
            {
                //  Show shortcuts
                int totalWidth = shortcuts.Length * shortcuts[0].Width 
                    + (shortcuts.Length - 1) * padding;

                // If slots were 32 pixels wide, the total would be 12 * 32 + 11 * 2 = 406, so the
                // first slot would start at -203 and the last would end at 203.
                int targetX = -totalWidth / 2;
                foreach (var shortcut in shortcuts)
                {
                    shortcut.SetX(targetX);
                    targetX += shortcut.Width + padding;
                    shortcut.Show();
                }
                modifierLabel.SetX(-totalWidth / 2 + labelOffset);
            }
            else
            {
                //  Hide shortcuts
                var assignedShortcuts = shortcuts.Where(s => s.Item != null).ToList();
                // With no assigned slot this is 0 * width - 2 = -2, so no slot is shown and the
                // label lands at 1 - 20 = -19.
                int totalWidth = assignedShortcuts.Count * shortcuts[0].Width
                    + (assignedShortcuts.Count - 1) * padding;

                int targetX = -totalWidth / 2;
                foreach (var shortcut in shortcuts)
                {
                    // Iterating the full array keeps the assigned slots in index order and closes
                    // the gaps left by empty ones.
                    if (assignedShortcuts.Contains(shortcut))
                    {
                        shortcut.SetX(targetX);
                        targetX += shortcut.Width + padding;
                        shortcut.Show();
                    }
                    else
                    {
                        shortcut.Hide();
                    }                    
                }
                modifierLabel.SetX(-totalWidth / 2 + labelOffset);
            }

            collapsed = !collapsed;
            UpdateLabels();
        }

        public bool Active
        {
            get
            {
                return active;
            }
        }

        /// <summary>
        /// With tmp true the activation lasts one Update pass. With false it lasts until a new key
        /// or mouse press, and input is snapshotted now so that keys already held don't end it.
        /// </summary>
        public void Activate(bool tmp)
        {
            active = true;
            activeTmp = tmp;
            if (activeTmp == false)
            {
                lastKbState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
                lastMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
            }
        }

        /// <summary>
        /// Runs on every Update as well as after each layout change, so bindings, label text and
        /// visibility are re-read each frame.
        /// </summary>
        private void UpdateLabels()
        {
            bool hasItems = false;

            for (int i = 0; i < shortcuts.Length; i++)
            {
                // Slot i is tied to Ability1 + i, which relies on twelve consecutive ability
                // values in InputTypes.
                Options.SetOnscreenButtonBinding(
                    shortcuts[i], 
                    InputTypes.Ability1 + i
                );

                if (shortcuts[i].Item != null)
                {
                    hasItems = true;
                }
            }

            //  Modifier label
            if (hasItems)
            {
                // The label shows whenever any slot holds an item; with none, it shows only in the
                // expanded layout.
                if (!modifierLabel.Visible)
                {
                    modifierLabel.Show();
                }
            }
            else
            {
                if (collapsed)
                {
                    if (modifierLabel.Visible)
                    {
                        modifierLabel.Hide();
                    }
                }
                else
                {
                    if (!modifierLabel.Visible)
                    {
                        modifierLabel.Show();
                    }
                }
            }

            if (modifierLabel.Visible)
            {
                // The hold binding takes precedence and gets a trailing plus; otherwise the
                // sequence binding is used with a trailing greater-than sign.
                string mod = Options.GetBindText(InputTypes.QuickItemHold);
                string separator = null;

                if (mod.IsNullOrEmpty())
                {
                    mod = Options.GetBindText(InputTypes.QuickItemSequence);
                    if (!mod.IsNullOrEmpty())
                    {
                        separator = ">";
                    }
                }
                else
                {
                    separator = "+";
                }

                if (mod.IsNullOrEmpty())
                {
                    modifierLabel.Text = "";
                }
                else
                {
                    // At most four characters are kept, so a bind text of Shift becomes Shif+.
                    modifierLabel.Text = mod.Substring(0, Math.Min(4, mod.Length)) + separator;
                }
            }

            // The hint is shown only in the expanded layout and only while every slot is empty.
            if (!collapsed)
            {
                if (hasItems)
                {
                    explanation.Hide();
                }
                else
                {
                    explanation.Show();
                }
            }
            else
            {
                explanation.Hide();
            }
        }


        /// <summary>
        /// Handles a pending re-layout first, runs the base update, then advances the activation
        /// state and refreshes labels.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (UpdateState)
            {
                UpdateState = false;
                // Two flips rebuild the current layout, picking up slots filled or emptied since
                // it was last built.
                SwitchState();
                SwitchState();
            }

            // The base update runs while active still holds its value from before this pass.
            var baseResult = base.Update(currentTime);

            // A one-pass activation ends here, after that pass's base update.
            if (activeTmp)
            {
                active = false;
            }
            else if (active)
            {
                var newKbState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
                // Any key newly pressed since the last snapshot switches to one-pass mode, so the
                // activation ends on the following Update.
                foreach (var key in newKbState.GetPressedKeys())
                {
                    if (lastKbState.IsKeyUp(key))
                    {
                        activeTmp = true;
                        break;
                    }
                }

                var newMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();

                // A fresh press of any mouse button ends the activation at once.
                if (newMouseState.LeftButton == ButtonState.Pressed &&
                    lastMouseState.LeftButton == ButtonState.Released)
                {
                    active = false;
                }

                if (newMouseState.RightButton == ButtonState.Pressed &&
                    lastMouseState.RightButton == ButtonState.Released)
                {
                    active = false;
                }

                if (newMouseState.MiddleButton == ButtonState.Pressed &&
                    lastMouseState.MiddleButton == ButtonState.Released)
                {
                    active = false;
                }

                if (newMouseState.XButton1 == ButtonState.Pressed &&
                    lastMouseState.XButton1 == ButtonState.Released)
                {
                    active = false;
                }

                if (newMouseState.XButton2 == ButtonState.Pressed &&
                    lastMouseState.XButton2 == ButtonState.Released)
                {
                    active = false;
                }

                lastKbState = newKbState;
                lastMouseState = newMouseState;
            }

            UpdateLabels();

            return baseResult;
        }

        /// <summary>
        /// Ends a persistent activation, keeps a one-pass one, then triggers the matching slot;
        /// Ability1 + 3 gives index 3, the fourth slot, and inputs outside the twelve ability
        /// values do nothing.
        /// </summary>
        public void Use(InputTypes input)
        {
            if (activeTmp == false)
            {
                active = false;
            }

            int index = input - InputTypes.Ability1;
            if (index < 0 || index >= shortcuts.Length)
            {
                return;
            }

            var shortcut = shortcuts[index];
            shortcut.Activate();
        }


        public ContextMenu ShortcutStyleMenu
        {
            get
            {
                return contextMenu;
            }
        }


        /// <summary>
        /// Writes one child per slot, including Null entries for empty slots, so slot positions
        /// survive a reload.
        /// </summary>
        public void SaveToXml(XElement xml)
        {
            var element = new XElement("Quickbar");
            foreach (var shortcut in shortcuts)
            {
                element.Add(shortcut.Save());
            }
            xml.Add(element);
        }


        /// <summary>
        /// Children are applied to slots in document order. A missing Quickbar element changes
        /// nothing, children past the twelfth are skipped, and slots after the last child keep
        /// their contents.
        /// </summary>
        public void LoadFromXml(XElement xml)
        {
            var element = xml.Element("Quickbar");
            if (element == null)
            {
                return;
            }

            int i = 0;
            foreach (var shortcut in element.Elements())
            {
                if (i >= shortcuts.Length)
                {
                    continue;
                }
                shortcuts[i].Load(shortcut);
                i++;
            }
        }
    }
}
