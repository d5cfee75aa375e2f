/*
 * Stacks Label items vertically inside a frame. Clicking an item plays a sound and hides the menu.
 * Showing the menu registers it with the GUI manager and calls Spread, which splits the items into
 * extra columns when the menu would run past the bottom of the screen. Hiding it unregisters it.
 * With autoSize on, the menu's width follows its widest item. With autoSize off, the width is
 * fixed through SetBaseWidth and only the height follows the items. Font size, color, bold and
 * italic changes are copied to every item, and the size-related ones trigger Resize.
 */
using System;
using System.Collections.ObjectModel;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Math = System.Math;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class DropDownMenu : FrameWidget
    {
        /// <summary>
        /// Read once in the constructor, so changing it later doesn't affect menus that already
        /// exist.
        /// </summary>
        public static Sound DefaultClickSound;
        private Sound clickSound;

        private List<MenuItem> menuItems;
        private bool bold;
        private bool italic;
        private bool autoSize;
        /// <summary>
        /// Column width used by Spread. Autosized menus take it from Width in AddMenuItem; others
        /// take it from SetBaseWidth.
        /// </summary>
        private int baseWidth;

        public DropDownMenu(Color color, Font font, float ptSize = 0, bool bold = false, bool italic = false, bool autoSize = true)
            : base("", color, 0, 0, 0, 0, 0.66f)
        {
            Font = font;
            clickSound = DefaultClickSound;
            menuItems = new List<MenuItem>();
            this.autoSize = autoSize;
            EnforceClipping = true;
            SetVisible(false);
            // Focusable so that LostFocus can close the menu when focus moves elsewhere.
            canFocus = true;

            // A ptSize of 0 means the font's DefaultSize.
            if (ptSize == 0)
                FontSize = font.DefaultSize;
            else
                FontSize = ptSize;
            this.bold = bold;
            this.italic = italic;
            MenuItemPadding = Label.DefaultPadding;
            CanSpread = true;
        }

        public MenuItem AddMenuItem(string text, ClickEventHandler onClick, bool disabled = false)
        {
            // The new item starts at the bottom of the last child, so items stack. Example: two
            // 20-pixel items put the third at y 40.
            int y;
            if (Children.Count > 0)
            {
                var lastChild = Children[Children.Count - 1].WindowArea;
                y = lastChild.Bottom;
            }
            else
                y = 0;

            var lbl = new Label(text, Font, FontSize, 0, y, 0, 0, MenuItemPadding, false, bold, italic, true, false);
            lbl.OnClick += ItemClicked;
            lbl.EnforceClipping = false;
            // AutoSize is on only while the label measures its text. It is turned off after the
            // frame is sized, so the width set below is kept.
            lbl.AutoSize = true;
            if (disabled)
                lbl.Disable();
            // Autosized menus grow to the widest label. Others keep their width and only extend to
            // the new label's bottom.
            if (autoSize)
                SetSize(Math.Max(lbl.Width, Width), lbl.WindowArea.Bottom);
            else
                SetHeight(lbl.WindowArea.Bottom);
            lbl.AutoSize = false;
            AddChild(lbl);

            var menuItem = new MenuItem(lbl, onClick);
            menuItems.Add(menuItem);

            // Widens every item to the client width so all rows match, including older ones when
            // the menu has just grown.
            foreach (var item in menuItems)
                item.Widget.SetWidth(ClientWidth);
            if(autoSize)
                baseWidth = Width;
            return menuItem;
        }
        /// <summary>
        /// Removes only the item widgets, last first, and clears the list. The frame's size and
        /// baseWidth are left as they were.
        /// </summary>
        public void ClearItems()
        {
            for (int i = menuItems.Count - 1; i >= 0; i--)
                RemoveChild(menuItems[i].Widget);
            menuItems.Clear();
        }


        private void ItemClicked(Widget source)
        {
            if(clickSound != null)
                clickSound.Play();
            // Hide leads to Hidden, which removes the menu from the GUI manager.
            Hide();
        }
        public override void LostFocus()
        {
            base.LostFocus();
            Hide(false);
        }

        /// <summary>
        /// The parameterless overloads both pass false to the bool overloads.
        /// </summary>
        public override bool Hide() { return Hide(false); }
        public override bool Show() { return Show(false); }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            if (!cancel)
            {
                // Registration and Spread are skipped when no GuiManager is set. ComboBox sets one
                // before its first Show.
                if (GuiManager != null)
                {
                    GuiManager.Add(this);
                    Spread();
                }
            }
        }

        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);
            if (!cancel)
            {
                if (GuiManager != null)
                {
                    GuiManager.Remove(this, false);
                }
            }
        }

        public virtual void Resize()
        {
            // Only autosized menus with items are reflowed. Items are restacked under one another,
            // the frame is sized to the widest item and the last bottom, and every item is widened
            // to the client width.
            if (menuItems.Count == 0) return;
            if (!autoSize) return;

            int x = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                x = System.Math.Max(menuItems[i].Widget.WindowArea.Width, x);
                if (i > 0)
                {
                    menuItems[i].Widget.SetY(menuItems[i - 1].Widget.WindowArea.Bottom);
                }
            }
            if (autoSize)
                SetSize(x, menuItems[menuItems.Count - 1].Widget.WindowArea.Bottom);
            else
                SetHeight(menuItems[menuItems.Count-1].Widget.WindowArea.Bottom);
            
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Widget.SetWidth(ClientWidth);
            }
        }

        /// <summary>
        /// Moves menu items to places bottom of the menu, if it's partially out of the window. A MUST for combos!
        /// </summary>
        public void Spread()
        {
            var windowArea = new Rectangle(X, Y, Width, Height);
            // Only menus that reach the screen bottom are changed. With CanSpread, items are laid
            // out top to bottom, and an item that would reach the bottom starts a new column one
            // baseWidth to the right. Example: screen height 600, menu Y 500, items 30 tall: the
            // fourth item (y 90, 620 >= 600) moves to x baseWidth, y 0, giving a 2*baseWidth by 90
            // menu. Without CanSpread, the menu is moved up so its bottom meets the screen.
            if (windowArea.Bottom >= GuiManager.ScreenHeight)
            {
                if (CanSpread)
                {
                    var x = 0;
                    var y = 0;
                    var width = baseWidth;
                    var height = 0;
                    foreach (var item in menuItems)
                    {
                        if (item.Widget.Height + y + windowArea.Y >= GuiManager.ScreenHeight)
                        {
                            y = 0;
                            x += baseWidth;
                            width += baseWidth;
                        }
                        item.Widget.SetY(y);
                        item.Widget.SetX(x);
                        y += item.Widget.Height;
                        height = Math.Max(height, y);
                    }
                    SetSize(width, height);
                }
                else
                {
                    SetY(GuiManager.ScreenHeight - Height);
                }
            }
            // Then the right edge is clamped to the screen width.
            if (Right > GuiManager.ScreenWidth)
                SetX(GuiManager.ScreenWidth - Width);
        }

        public void SetBaseWidth(int value)
        {
            SetWidth(value);
            // Autosized menus set baseWidth from Width in AddMenuItem, so here it is recorded only
            // for fixed-width menus.
            if (!autoSize)
                baseWidth = value;
        }

        public override void SetPosition(int x, int y)
        {
            base.SetPosition(x, y);
            if (GuiManager != null && (Right > GuiManager.ScreenWidth | Bottom > GuiManager.ScreenHeight))
            {
                var newX = x;
                var newY = y;
                base.SetPosition(newX, newY);
            }
        }

        public override void OutsideClick()
        {
            // A click outside the menu closes it.
            Hide();
            base.OutsideClick();
        }

        public ReadOnlyCollection<MenuItem> MenuItems
        {
            // Wraps the live list, so the result reflects later additions and clears.
            get { return menuItems.AsReadOnly(); }
        }

        public override float FontSize
        {
            get { return base.FontSize; }
            set
            {
                base.FontSize = value;
                foreach (var item in menuItems)
                {
                    item.Widget.FontSize = FontSize;
                }
                // Resize only reflows autosized menus, so a fixed-width menu keeps its size after
                // a font change.
                Resize();
            }
        }
        public override Color FontColor
        {
            get { return base.FontColor; }
            set
            {
                base.FontColor = value;
                foreach (var item in menuItems)
                    item.Widget.FontColor = FontColor;
            }
        }
        public bool Bold
        {
            get { return bold; }
            set
            {
                bold = value;
                foreach (var item in menuItems)
                {
                    item.Widget.Bold = bold;
                }
                Resize();
            }
        }
        public bool Italic
        {
            get { return italic; }
            set
            {
                italic = value;
                foreach (var item in menuItems)
                {
                    item.Widget.Italic = italic;
                }
                Resize();
            }
        }
        public Padding MenuItemPadding { get; set; }

        public bool CanSpread { get; set; }
    }
}
