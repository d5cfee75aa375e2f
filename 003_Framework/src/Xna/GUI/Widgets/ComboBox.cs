/*
 * Shows the chosen text in a child Label and offers the choices in a DropDownMenu. A click first
 * lets OnShowItems cancel or prepare the popup. It then places the menu just under the box and
 * sets a flag, and the next Update attaches the menu to this widget and its GUI manager and shows
 * it. Clicking an item copies the item's text into Text, which raises OnValueChanged with the old
 * and new values. While the mouse is over an enabled box, a lazily built 1x1 white texture is
 * drawn tinted across it as a highlight.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class ComboBox : Widget
    {
        /// <summary>
        /// Static, so one texture is shared by every ComboBox. It is built from the GraphicsDevice
        /// of the first combo that draws a highlight.
        /// </summary>
        private static Texture2D _highlightTexture;

        private Label label;
        private DropDownMenu menu;
        private bool lit;

        /// <summary>
        /// The click only records the request. The menu is shown in Update, where GuiManager is
        /// available for attaching it.
        /// </summary>
        private bool showMenu;

        public event ComboValueChangedHandler OnValueChanged;
        public event ShowItemsHandler OnShowItems;

        public ComboBox(Font font, float ptSize, int x, int y, int width, int height, string name = "", bool bold = false, bool italic = false)
            : base(name, x, y, width, height)
        {
            Font = font;
            FontSize = ptSize;
            EnforceClipping = false;

            label = new Label("", Font, FontSize, 0, 0, width, height, new Padding(5), true, bold, italic);
            label.EnforceClipping = true;
            label.TextAlign = new TextAlign(HorizontalAlign.Left, VerticalAlign.Center);
            label.ClickThrough = true;
            AddChild(label);

            // The last argument turns off the menu's autoSize, so its width stays at the combo
            // width through SetBaseWidth and only its height grows with items. The menu starts
            // hidden and has no parent or GUI manager until it is first shown.
            menu = new DropDownMenu(Color.Black, Font, FontSize, bold, italic, false);
            menu.BackgroundOpacity = 0.9f;
            menu.SetBaseWidth(width);
            menu.Hide(false);

            OnClick += ComboBox_OnClick;
        }

        /// <summary>
        /// OnShowItems runs before the item count is checked, so a handler can fill the items or
        /// cancel. With no items nothing opens. The menu's top is placed at the box's bottom minus
        /// the label border, so the two borders overlap. Example: screen Y 100, Height 24,
        /// BorderSize 1 puts the menu at Y 123.
        /// </summary>
        private void ComboBox_OnClick(Widget source)
        {
            var cancelPopup = false;
            if (OnShowItems != null)
                OnShowItems(this, ref cancelPopup);
            if (cancelPopup) return;
            if (menu.MenuItems.Count == 0)
                return;
            
            var screenArea = GetScreenArea();
            menu.SetPosition(new Point(screenArea.X, screenArea.Y + Height - label.BorderSize));
            showMenu = true;
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (showMenu)
            {
                // True only the first time the menu opens, so the parent and manager are set once.
                if (menu.GuiManager == null)
                {
                    menu.SetParent(this);
                    menu.SetGuiManager(GuiManager);
                }
                // The tooltip is reset before the menu appears. ToolTipEnabled also reports false
                // while the menu is visible.
                ResetToolTip();
                menu.Show();
                showMenu = false;
            }
            return base.Update(currentTime);
        }

        /// <summary>
        /// Keeps the menu as wide as the box after a resize.
        /// </summary>
        public override void SetSize(int width, int height)
        {
            base.SetSize(width, height);
            menu.SetBaseWidth(width);
        }
        
        public string Text
        {
            get { return label.Text; }
            // Assigning the current text raises no event. The handler receives the previous text
            // and then Text, which is read back from the label after assignment.
            set
            {
                if (label.Text == value) return;
                var lastValue = label.Text;
                label.Text = value;
                if (OnValueChanged != null)
                    OnValueChanged(this, lastValue, Text);
            }
        }

        /// <summary>
        /// The cast selects the IEnumerable overload, so the call does not resolve back to this
        /// params method.
        /// </summary>
        public void AddItems(params string[] items) { AddItems((IEnumerable<string>) items); }
        public void AddItems(IEnumerable<string> items)
        {
            // Each item gets Item_OnClick, and duplicate strings become separate items.
            foreach (var item in items)
                menu.AddMenuItem(item, Item_OnClick);
        }

        public void ClearItems() { menu.ClearItems(); }

        public IEnumerable<string> DropDownItems()
        {
            foreach (var item in menu.MenuItems)
                yield return item.Text;
        }

        /// <summary>
        /// Returns the index of the first item whose text matches exactly (ordinal string
        /// equality), or -1 when none matches.
        /// </summary>
        public int IndexOfItem(string text)
        {
            for (var i = 0; i < menu.MenuItems.Count; i++)
            {
                if (menu.MenuItems[i].Text == text)
                    return i;                           
            }
            return -1;
        }

        private void Item_OnClick(Widget widget)
        {
            // The cast relies on the menu's items being Labels, which is how
            // DropDownMenu.AddMenuItem builds them.
            Text = ((Label) widget).Text;
        }

        protected override void MouseOver(int x, int y)
        {
            base.MouseOver(x, y);
            lit = true;
        }
        protected override void MouseOut(int x, int y)
        {
            base.MouseOut(x, y);
            lit = false;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Drawn before base.Render so the label is painted over the 33% white overlay.
            if (lit && IsEnabled)
                batch.Draw(highlightTexture, new Rectangle(x, y, Width, Height), Color.White*0.33f);


            base.Render(batch, x, y);
        }

        private void CreateTexture()
        {
            _highlightTexture = new Texture2D(GuiManager.GraphicsDevice, 1, 1);
            Color[] c = new[] {Color.White};
            _highlightTexture.SetData(c);
        }

        public override Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle clipRect, ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible = true)
        {
            return base.UpdateAll(currentTime, x, y, clipRect, ref handleMouse, ref handleScroll, ref handleHover, parentVisible);
        }

        /// <summary>
        /// Hiding the box also closes its menu, unless the hide was cancelled.
        /// </summary>
        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);
            if (!cancel)
                menu.Hide();
        }

        protected Texture2D highlightTexture
        {
            get
            {
                if (_highlightTexture == null)
                    CreateTexture();
                return _highlightTexture;
            }
        }

        public override bool ToolTipEnabled
        {
            // Suppresses the box's tooltip while the menu is open, so the two don't overlap.
            get { return base.ToolTipEnabled && !menu.Visible; }
            set { base.ToolTipEnabled = value; }
        }

        public override Color FontColor
        {
            get { return base.FontColor; }
            set
            {
                base.FontColor = value;
                // Forwarded to the label because the label draws the text.
                label.FontColor = value;
            }
        }
    }
}
