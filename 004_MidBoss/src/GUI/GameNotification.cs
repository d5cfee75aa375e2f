/*
 * Defines several GUI widgets for the game: a sliding notification label, a game-over overlay, a
 * clickable image that scales on hover, a drop-down for picking an item from inventory and
 * equipment slots, and a label that draws one item over a tinted background. The notification and
 * game-over animations run in stages, with each later stage started from the previous stage's
 * completion callback. Those stages are Duration objects registered with Timing on the GameTimeUI
 * clock. ItemDropDown builds its whole slot grid in the constructor, stays hidden until Show or
 * ShowNextFrame, and leaves its GuiManager when hidden; SelectedItem then holds the picked item,
 * or null. ItemLabel creates a stack-count child label on demand and switches the sprite batch to
 * a shared palette effect for palettized items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Time;
using Galsavel.Framework.Easing;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.GUI;
using Galsavel.Framework.Xna;

namespace MidBoss.GUI
{
    /// <summary>
    /// A label that slides from fromX to the screen centre, pauses, then slides out to toX, fading
    /// in and out. Start must be called to begin the animation, and at the end the label removes
    /// itself and raises OnNotificationEnd.
    /// </summary>
    public class GameNotification : Label
    {
        /// <summary>
        /// X position where the slide-in begins.
        /// </summary>
        private int fromX;
        /// <summary>
        /// X position where the slide-out ends.
        /// </summary>
        private int toX;

        /// <summary>
        /// Becomes true once the slide-out passes its halfway point, which is when the fade-out
        /// starts; nothing in this class sets it back.
        /// </summary>
        public bool Leaving { get; set; }

        public GameNotification(string text, Font font, Color color, int y, int fromX, int toX) :
            base(text, font, fromX, y, 1, 1, false, false, false, false)
        {
            // The widget is only 1 by 1, so clipping is turned off for its text.
            this.EnforceClipping = false;
            this.ClickThrough = true;
            this.fromX = fromX;
            this.toX = toX;
            this.TextAlign = Galsavel.Framework.Xna.GUI.TextAlign.Center;
            this.FontColor = color;
        }

        public void Start()
        {
            // First stage: a BackEase In over NotificationInOutTime. OnEaseIn runs each tick and
            // OnEaseInDone runs once at the end.
            Timing.Add(new Duration(Engine.NotificationInOutTime, new BackEase(0.3, EaseMode.In), null, OnEaseIn, OnEaseInDone),
                TimingType.GameTimeUI, true);
        }

        private void OnEaseIn(Duration duration)
        {
            // Interpolates from fromX to half the screen width using the eased progress; back
            // easing can take the value slightly outside 0..1, so the label may briefly move past
            // its ends.
            SetX((int)Calc.Round(Calc.Lerp(fromX, GuiManager.ScreenWidth / 2, duration.EasingFormula.Ease(duration.Progress))));
            // Fades in at twice the rate of the slide, for example progress 0.25 gives opacity
            // 0.5, and it is fully opaque from the halfway point.
            SetOpacity(Calc.Clamp(duration.Progress * 2, 0, 1));
        }

        private void OnEaseInDone(Duration duration)
        {
            // Snaps exactly to the centre so rounding on the last tick leaves no offset, then
            // starts the pause. The pause has no per-tick callback, so its easing has no visible
            // effect.
            SetX((int)GuiManager.ScreenWidth / 2);
            Timing.Add(new Duration(Engine.NotificationPause, new BackEase(0.3, EaseMode.In), null, null, OnPauseDone),
                TimingType.GameTimeUI, true);
        }

        private void OnPauseDone(Duration duration)
        {
            // Third stage: the slide-out, using BackEase Out over the same time as the slide-in.
            Timing.Add(new Duration(Engine.NotificationInOutTime, new BackEase(0.3, EaseMode.Out), null, OnEaseOut, OnEaseOutDone),
                TimingType.GameTimeUI, true);
        }

        private void OnEaseOut(Duration duration)
        {
            // Moves from the centre to toX.
            SetX((int)Calc.Round(Calc.Lerp(GuiManager.ScreenWidth / 2, toX, duration.EasingFormula.Ease(duration.Progress))));
            // Opacity stays at 1 until progress 0.5, then falls, for example progress 0.75 gives
            // 0.5, and reaches 0 at the end.
            SetOpacity(Calc.Clamp((1 - duration.Progress) * 2, 0, 1));
            if (duration.Progress > 0.5f)
                Leaving = true;
        }

        private void OnEaseOutDone(Duration duration)
        {
            // Leaves the GuiManager first, then raises the event through a local copy so an
            // unsubscribe between the null check and the call cannot fail.
            GuiManager.Remove(this);
            NotificationEndHandler handler = OnNotificationEnd;
            if (handler != null)
                handler(this);
        }

        public event NotificationEndHandler OnNotificationEnd;
        
    }

    /// <summary>
    /// A hidden 1 by 1 overlay holding a title and a sub-text. On the first Shown, the title slides
    /// in from the left over half a second, then the sub-text slides in from the right; after that
    /// Done is set and OnDone is raised.
    /// </summary>
    public class GameOverWidget : Widget
    {
        private Galsavel.Framework.Xna.GUI.Widgets.Label title,
            subText;
        private MidBoss.GameModes.MainGame game;
        /// <summary>
        /// titleDone and subTextDone switch Update into keeping each label centred once its
        /// animation is over.
        /// </summary>
        private bool titleDone;
        private bool subTextDone;
        /// <summary>
        /// Guards against later Shown calls restarting the animation.
        /// </summary>
        private bool started;

        public bool Done { get; set; }

        public GameOverWidget(MidBoss.GameModes.MainGame game, Galsavel.Framework.Xna.Fonts.Font bigFont, Galsavel.Framework.Xna.Fonts.Font smallFont) : base(0,0,1,1)
        {
            this.EnforceClipping = false;
            this.ClickThrough = true;
            // The overlay and both labels start hidden; each label is shown only when its own
            // animation begins.
            Hide(false);
            this.game = game;
            this.title = new Label("You have died, game over!", bigFont, 0, 0, false, false, false);
            this.title.ClickThrough = true;
            this.title.EnforceClipping = false;
            this.title.Hide(false);
            this.AddChild(title);
            this.subText = new Label("Press any key to continue", smallFont, 0, 0, true, false, false);
            this.subText.ClickThrough = true;
            this.subText.EnforceClipping = false;
            this.subText.Hide(false);
            this.AddChild(subText);
        }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            if (started)
                return;
            started = true;
            Timing.Add(new Duration(TimeSpan.FromSeconds(0.5), new BackEase(0.3, EaseMode.In), null, OnEaseTitle, OnTitleDone), TimingType.GameTimeUI,
                true);
            // Parks the title off-screen to the left, by 110% of its width, before the first
            // animation tick moves it.
            title.SetPosition((int)-Calc.Round(title.Width * 1.1f), titleY);
        }

        private void OnEaseTitle(Duration duration)
        {
            // Lerps from -title.Width to the centred x using duration.Modifier. For example, with
            // game width 800 and title width 200, the target is 300.
            title.SetPosition((int)Calc.Round(Calc.Lerp(-title.Width, (int)((game.Width - title.Width) / 2), duration.Modifier)),
                titleY);
            title.Show(false);
        }

        private void OnTitleDone(Duration duration)
        {
            Timing.Add(new Duration(TimeSpan.FromSeconds(0.5), new BackEase(0.3, EaseMode.In), null, OnEaseSubText, OnSubTextDone), TimingType.GameTimeUI,
                true);
            titleDone = true;
            subText.Show(false);
            // Starts the sub-text just past the right edge by a tenth of its width. With game
            // width 800 and sub-text width 100 it starts at 810, and OnEaseSubText lerps from 800
            // to 350.
            subText.SetPosition((int)game.Width + (int)Calc.Round(subText.Width * 0.1f), subTextY);
        }

        private void OnEaseSubText(Duration duration)
        {
            subText.SetPosition((int)Calc.Round(Calc.Lerp((int)game.Width, (int)(game.Width - subText.Width) / 2, duration.Modifier)), subTextY);
        }

        private void OnSubTextDone(Duration duration)
        {
            subTextDone = true;
            Done = true;
            if (OnDone != null)
                OnDone();
        }

        public event Action OnDone;
        
        /// <summary>
        /// After each animation, every frame recentres its label on the current game width, so the
        /// label follows any resize.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (titleDone)
                title.SetPosition((int)((game.Width - title.Width) / 2), titleY);
            if (subTextDone)
                subText.SetPosition((int)((game.Width - subText.Width) / 2), subTextY);
            return base.Update(currentTime);
        }

        /// <summary>
        /// The title's bottom sits on the vertical centre, and subTextY starts at that centre, so
        /// the sub-text lies directly below the title.
        /// </summary>
        private int titleY { get { return (int)(game.Height / 2 - title.Height); } }
        private int subTextY { get { return (int)(game.Height / 2); } }
    }

    /// <summary>
    /// An image that grows to maxScale while hovered and shrinks to minScale on mouse out over 0.15
    /// seconds, drawn scaled about its centre. Clicking it opens a URL.
    /// </summary>
    public class GreenlightWidget : ImageWidget
    {
        /// <summary>
        /// Scale range for the hover animation; the constructor starts the image at minScale.
        /// </summary>
        private float minScale = 0.85f,
            maxScale = 1.0f;
        private float scale = 1f;
        /// <summary>
        /// fromScale is the scale at which the current animation began, and scaleAlpha is the
        /// amount added to it over the animation.
        /// </summary>
        private float fromScale;
        private float scaleAlpha;
        private double scaleSeconds = 0.15;
        /// <summary>
        /// The running scale animation, or null when the image is idle. It is not registered with
        /// Timing and is advanced by hand in Update.
        /// </summary>
        private Galsavel.Framework.Time.Duration dur;
        private TimeSpan now;

        /// <summary>
        /// x is treated as the horizontal centre, because half the texture width is subtracted.
        /// </summary>
        public GreenlightWidget(Galsavel.Framework.Xna.SourceTexture texture, int x, int y) : 
            base(texture, x - texture.Width / 2, y)
        {
            this.EnforceClipping = false;
            this.OnMouseOver += GreenlightWidget_OnMouseOver;
            this.OnMouseOut += GreenlightWidget_OnMouseOut;
            this.scale = minScale;
            OnClick += GreenlightWidget_OnClick;
        }

        private void GreenlightWidget_OnClick(Widget source)
        {
            // Hands the URL string to Process.Start, which opens it with the system's registered
            // handler.
            System.Diagnostics.Process.Start("steam://url/CommunityFilePage/393655597");
        }

        void GreenlightWidget_OnMouseOut(Widget source, int x, int y)
        {
            // Starts from the current scale so that reversing mid-animation causes no jump. For
            // example, at scale 0.9 on mouse out, fromScale is 0.9 and scaleAlpha is -0.05.
            SetDuration();
            this.fromScale = scale;
            this.scaleAlpha = minScale - fromScale;
        }

        void GreenlightWidget_OnMouseOver(Widget source, int x, int y)
        {
            SetDuration();
            this.fromScale = scale;
            this.scaleAlpha = maxScale - fromScale;
        }

        private void SetDuration()
        {
            // A fresh 0.15 second Duration with ExponentialEase(2) replaces any running one.
            this.dur = new Duration(TimeSpan.FromSeconds(scaleSeconds), new ExponentialEase(2));
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            now = currentTime;
            if (dur != null)
            {
                // Advances by the time since the base's lastTime, then sets the scale to fromScale
                // plus scaleAlpha times the eased modifier.
                dur.AddTime(currentTime - lastTime);
                scale = fromScale + scaleAlpha * dur.Modifier;
                // Clearing the animation when it ends lets idle frames skip this work.
                if (dur.Ended)
                    dur = null;
            }
            return base.Update(currentTime);
            
        }

        protected override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, int x, int y)
        {
            // Draws the scaled size centred inside the unscaled bounds. For example, Width 100 at
            // scale 0.85 gives w 85 and an x offset of 15/2 = 7.
            int w = Calc.Round(Width * scale), h = Calc.Round(Height * scale);
            batch.Draw(Texture, new Rectangle(x + (Width - w) / 2, y + (Height - h) / 2, w, h), Color.White);
        }
    }

    /// <summary>
    /// A window of item slots from an inventory and an equipment. Clicking a slot sets SelectedItem
    /// and hides the window.
    /// </summary>
    public class ItemDropDown : MidBossWindow
    {
        /// <summary>
        /// Set to the clicked slot's item, or to null by the remove button.
        /// </summary>
        public MidBoss.Items.IItem SelectedItem;
        /// <summary>
        /// showNextFrame and nextParent carry a deferred Show from ShowNextFrame to the next
        /// Update.
        /// </summary>
        private bool showNextFrame;
        private Galsavel.Framework.Xna.GUI.Widget nextParent;
        private ButtonWidget removeButton;
        /// <summary>
        /// Whether the left button was held when the window was shown, so that the first outside
        /// click is ignored.
        /// </summary>
        private bool mouseWasDown;
        private MidBoss.PC.Inventory inventory;
        private MidBoss.PC.Equipment equipment;
        private bool throwable;

        /// <summary>
        /// A drop-down of the slots of an inventory and an equipment to pick an item from; items the filter
        /// turns down are disabled, and a remove button picks no item.
        /// </summary>
        public ItemDropDown(MidBoss.PC.Inventory inventory, MidBoss.PC.Equipment equipment, Font font, bool showRemoveButton,
            Color? fontColor = null, Func<MidBoss.Items.IItem, bool> filter = null, bool throwable = false)
            : base(Engine.Colors.ItemsMenuBackground, 0, 0, 1, 1)
        {
            // Slots per row.
            const int itemsX = 9;
            const int padding = 6;
            const int itemPadding = 2;

            this.inventory = inventory;
            this.equipment = equipment;
            this.throwable = throwable;
            Font = font;

            if (fontColor != null)
            {
                FontColor = fontColor.Value;
            }

            // Width fits a full row plus padding. With a 32-pixel slot background this is 12 + 288
            // + 16 = 316; the height is set at the end.
            SetSize(padding * 2 + itemsX * ItemSlot.BackgroundTexture.Width + (itemsX - 1) * itemPadding, 1);

            // Running vertical cursor, which each section moves down through ref.
            int y = padding;

            if (inventory != null)
            {
                AddInventoryItems(inventory, itemsX, "Inventory", padding, itemPadding, ref y, filter);
            }

            if (equipment != null)
            {
                AddInventoryItems(equipment, itemsX, "Equipment", padding, itemPadding, ref y, filter);
            }

            if (showRemoveButton)
            {
                removeButton = new ButtonWidget("Remove", font, 0, y);
                removeButton.SetX((Width - removeButton.Width) / 2);
                removeButton.OnClick += button_OnClick;
                AddChild(removeButton);
                y = removeButton.Bottom + padding;
            }

            // The final height is wherever the cursor ended.
            SetSize(Width, y);
            // Made hidden: Show (or ShowNextFrame) brings it up and adds it to the GUI
            Hide(false);
        }

        void button_OnClick(Widget source)
        {
            SelectedItem = null;
            Hide();
        }

        public MidBoss.PC.Inventory Inventory
        {
            get { return inventory; }
        }

        public MidBoss.PC.Equipment Equipment
        {
            get { return equipment; }
        }

        /// <summary>
        /// Adds a centred heading, then lays out slots left to right, wrapping after itemsX slots.
        /// On return, y is moved below everything added.
        /// </summary>
        private void AddInventoryItems(MidBoss.PC.ItemCollection items, int itemsX,
            string name, int padding, int itemPadding, ref int y, Func<MidBoss.Items.IItem, bool> isEnabled)
        {
            Label label = new Label(name, this.Font, this.Font.DefaultSize,
                    0, y, 0, 0, Padding.Zero, false, true, false, true, false);
            label.SetX((this.Width - label.Width) / 2);
            AddChild(label);
            y = label.Bottom + padding;
            // A short collection is centred, while a full row starts at padding. For example, 4
            // slots of 32 px in a width of 316 start at (316 - 128 - 6) / 2 = 91.
            int x = items.Length < itemsX ? (this.Width -
                items.Length * ItemSlot.BackgroundTexture.Width - (items.Length - 1) * itemPadding) / 2 : 
                padding;
            int _index = 0;
            int lastX = 0;
            
            for (int i = 0; i < items.Length; i++)
            {
                // Equipment slots of the off-hand type get an OffhandSlot; every other slot gets a
                // plain ItemSlot.
                ItemSlot slot = items is MidBoss.PC.Equipment &&
                    ((MidBoss.PC.Equipment)items).GetSlotType(i) == MidBoss.Items.EquipmentSlot.OffHand ? 
                    new OffhandSlot(lastX + x, y) : new ItemSlot(lastX + x, y);
                slot.ToolTip.Font = this.Font;
                slot.ToolTip.FontSize = this.Font.DefaultSize;
                slot.ToolTip.MaxWidth = Engine.GUI.MaxToolTipWidth;
                slot.Item = items[i];
                slot.OnClick += ItemClicked;
                slot.Throwable = throwable;
                // Items the filter rejects stay visible but disabled; a null filter enables all
                // slots.
                if (isEnabled != null && !isEnabled(slot.Item))
                {
                    slot.Disable();
                }
                this.AddChild(slot);
                _index++;
                // After itemsX slots, x resets and the next row starts below this slot.
                if (_index >= itemsX)
                {
                    _index = 0;
                    lastX = 0;
                    y = slot.Bottom + itemPadding;
                }
                else
                {
                    lastX += itemPadding + slot.Width;
                }
                
            }
            // The last child is the last slot added, or the heading when the collection is empty.
            y = Children[Children.Count - 1].Bottom + padding;
        }

        

        /// <summary>
        /// Adds the window to the parent's GuiManager while it is still hidden; the next Update
        /// attaches it and shows it.
        /// </summary>
        public void ShowNextFrame(Galsavel.Framework.Xna.GUI.Widget parent)
        {
            this.showNextFrame = true;
            this.nextParent = parent;
            Hide(false);
            this.nextParent.GuiManager.Add(this);
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (showNextFrame)
            {
                // If no manager is set yet, the window is attached to nextParent and its manager
                // before showing.
                if (GuiManager == null)
                {
                    SetParent(nextParent);
                    SetGuiManager(nextParent.GuiManager);
                }
                // Clears the parent's tool tip before the window appears.
                nextParent.ResetToolTip();
                Show();
                showNextFrame = false;
            }
            return base.Update(currentTime);
        }

        void ItemClicked(Widget source)
        {
            ItemSlot slot = source as ItemSlot;
            SelectedItem = slot.Item;
            // The slot is deselected before the window hides.
            slot.Deselect();
            Hide();
        }

        public override void LostFocus()
        {
            base.LostFocus();
            // Hides when focus moves to a widget that is neither a tool tip nor a direct child;
            // null focus leaves the window open.
            if (GuiManager.FocussedWidget != null)
            {
                if (!(GuiManager.FocussedWidget is Galsavel.Framework.Xna.GUI.Widgets.ToolTipWidget) &&
                    GuiManager.FocussedWidget.Parent != this)
                {
                    Hide(false);
                }
            }
        }

        /// <summary>
        /// Both overrides always pass false to the base.
        /// </summary>
        public override bool Hide()
        {
            return base.Hide(false);
        }

        public override bool Show()
        {
            return base.Show(false);
        }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            if (!cancel && GuiManager != null)
            {
                // Hidden removes the window from the manager, so a later Show adds it back.
                if (!GuiManager.Widgets.Contains(this))
                {
                    GuiManager.Add(this);
                }
            }
            // Records whether the left button is down, so the opening click is not taken as an
            // outside click.
            Microsoft.Xna.Framework.Input.MouseState mouse_state = Microsoft.Xna.Framework.Input.Mouse.GetState().Flip();
            mouseWasDown = mouse_state.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed;

            // Moves the window fully on screen. For example, a right edge at 850 on an 800-wide
            // screen moves X left by 50. All four checks use the area taken before any move.
            Rectangle area = GetScreenArea();
            if (area.X < 0)
                SetX(X - area.X);
            if (area.Y < 0)
                SetY(Y - area.Y);

            if (area.Right > GuiManager.ScreenWidth)
                SetX(X - (area.Right - GuiManager.ScreenWidth));

            if (area.Bottom > GuiManager.ScreenHeight)
                SetY(Y - (area.Bottom - GuiManager.ScreenHeight));
        }

        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);
            if (!cancel && GuiManager != null)
            {
                // Resets the tool tip and leaves the manager, passing false.
                ResetToolTip();
                GuiManager.Remove(this, false);
            }
        }

        public override void SetPosition(int x, int y)
        {
            base.SetPosition(x, y);
            // Only clamps when attached to a manager and a parent. The recursive call uses a
            // position whose right and bottom edges no longer exceed the screen, so it stops.
            if (GuiManager != null && Parent != null)
            {
                if (Right > GuiManager.ScreenWidth || Bottom > GuiManager.ScreenHeight)
                {
                    int newX = x;
                    int newY = y;
                    if (Right > GuiManager.ScreenWidth)
                    {
                        newX = GuiManager.ScreenWidth - Width;
                    }
                    if (Bottom > GuiManager.ScreenHeight)
                    {
                        newY = GuiManager.ScreenHeight - Height;
                    }
                    SetPosition(newX, newY);
                }
            }
        }

        public override void OutsideClick()
        {
            // The first outside click after the window opened with the button held only clears the
            // flag; later outside clicks hide the window.
            if (mouseWasDown)
            {
                mouseWasDown = false;
            }
            else
            {
                Hide();
            }
            base.OutsideClick();
            
        }
    }


    /// <summary>
    /// A square showing an item over a background tinted by rarity or curse, with an optional stack
    /// count and favourite marker. Left clicks call LabelClickDelegate on press, and right clicks
    /// call it on release.
    /// </summary>
    public class ItemLabel : Widget
    {
        /// <summary>
        /// Shared by every ItemLabel and created on first use.
        /// </summary>
        private static Microsoft.Xna.Framework.Graphics.Effect _paletteEffect;
        private MidBoss.Items.IItem item;
        private Galsavel.Framework.Xna.SourceTexture texture;
        private ItemLabelClickDelegate clickDelegate;
        private Galsavel.Framework.Xna.GUI.Widgets.Label stackLabel;
        
        public MidBoss.Items.IItem Item
        {
            get { return item; }
            set
            {
                // ItemChanged runs only when the reference changes.
                if (item != value)
                {
                    item = value;
                    ItemChanged();
                }
            }
        }

        public Galsavel.Framework.Xna.SourceTexture Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        private static Microsoft.Xna.Framework.Graphics.Effect paletteEffect
        {
            get
            {
                if (_paletteEffect != null)
                    return _paletteEffect;
                // Until the palette and content are available, the getter returns null and tries
                // again on the next access.
                if (Engine.Palette != null && Resources.Content != null)
                    _paletteEffect = new Galsavel.Framework.Xna.PaletteEffect(Engine.Palette, Resources.Content);
                return _paletteEffect;
            }
        }

        public ItemLabelClickDelegate LabelClickDelegate
        {
            get { return clickDelegate; }
            set { clickDelegate = value; }
        }

        /// <summary>
        /// The size is a square the width of the background. The field is set directly, so
        /// ItemChanged does not run for the first item; Update creates the stack label instead.
        /// </summary>
        public ItemLabel(MidBoss.Items.Item item) : base(Rectangle.Empty)
        {
            this.texture = Resources.GetTexture("itemlabel_background");
            SetWidth(texture.Width);
            SetHeight(Width);
            this.EnforceClipping = false;
            this.item = item;
            OnShowToolTip += ItemLabel_OnShowToolTip;
            ToolTipEnabled = true;
            // The tool tip appears at once, without a fade.
            ToolTip.Delay = TimeSpan.Zero;
            ToolTip.FadeIn = false;
            ToolTip.Opacity = Engine.ToolTipOpacity;
            ToolTip.Color = Engine.Colors.ToolTipBackground;
        }

        

        protected override TimeSpan? Update(System.TimeSpan currentTime)
        {
            MidBoss.Items.Consumable consume = Item as MidBoss.Items.Consumable;
            if (consume != null && consume.IsStack)
            {
                if (stackLabel == null)
                    CreateStackLabel();
                // A count above 1 is shown, for example 3 shows "3", and 1 or 0 shows nothing. The
                // text is assigned only when it differs.
                string text = consume.Charges > 1 ? consume.Charges.ToStringInvariant() : "";
                if (text != stackLabel.Text)
                    stackLabel.Text = text;
            }
            return base.Update(currentTime);
        }
        
        protected override Galsavel.Framework.Xna.GUI.Widgets.ToolTipWidget CreateToolTipWidget()
        {
            return new ParentToolTip(base.ToolTip, 0, 0);
        }

        void ItemLabel_OnShowToolTip(Widget source, Galsavel.Framework.Xna.GUI.ToolTip toolTip)
        {
            // Fills the tool tip from the shared item tool tip helper.
            ItemSlot.ShowItemToolTip(item, ToolTipWidget, ToolTip, false);
        }

        protected override void MouseDown(int x, int y, Galsavel.Framework.Xna.Input.MouseButton button)
        {
            base.MouseDown(x, y, button);
            if (button == Galsavel.Framework.Xna.Input.MouseButton.Left && clickDelegate != null)
                clickDelegate(this, button);
        }

        protected override void MouseUp(int x, int y, Galsavel.Framework.Xna.Input.MouseButton button)
        {
            base.MouseUp(x, y, button);
            if (button == Galsavel.Framework.Xna.Input.MouseButton.Right && clickDelegate != null)
                clickDelegate(this, button);
        }

        protected override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, int x, int y)
        {
            // The background is black, mixed 40% toward the rarity colour for any non-common item.
            Color color = Color.Black;
            if (item != null && item.RarityCategory != MidBoss.Items.ItemRarity.Common)
            {
                color = color.Mix(MidBoss.Items.Rarity.GetColor(item.RarityCategory), 0.4f);
            }
            var equippable = item as MidBoss.Items.IEquippable;
            // For an equippable cursed item, the right half is tinted with the cursed colour. The
            // right half's width is Width minus half, so an odd width of 33 splits into 16 and 17
            // with no pixel lost.
            if (equippable != null && equippable.IsCursed(true))
            {
                batch.Draw(texture, new Vector2(x, y), new Rectangle(0, 0, texture.Width / 2, texture.Height), 
                    color);
                batch.Draw(texture, new Vector2(x + (texture.Width / 2), y), 
                    new Rectangle(texture.Width / 2, 0, texture.Width - (texture.Width / 2), texture.Height), 
                    Color.Black.Mix(Engine.Colors.CursedColor, 0.4f));
            }
            else
                batch.Draw(texture, new Vector2(x, y), color);
            if (item != null && item.Sprite != null)
            {
                // Restarts the batch in Immediate mode with the palette effect, so the effect
                // applies to the sprite drawn next.
                if (item.Palettized)
                {
                    batch.End();
                    batch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, paletteEffect);
                }
                item.RenderInventory(batch, 
                    Galsavel.Framework.Xna.CenterOptions.Both,
                    new Rectangle(x, y, Width, Width));
            }
            if (item != null && item.Favorite)
            {
                // Returns to a default Begin so the favourite marker is not drawn through the
                // palette effect.
                if (item.Palettized)
                {
                    batch.End();
                    batch.Begin();
                }
                // The favourite marker sits in the top-right corner, inset by 2 pixels.
                batch.Draw(ItemSlot.FavoriteTexture, 
                    new Vector2(x + Width - ItemSlot.FavoriteTexture.Width - 2, y + 2), Color.White);
            }
        }

        protected virtual void ItemChanged()
        {
            // The stack label is removed when the item becomes null or is no longer a stacked
            // consumable.
            if (item == null && stackLabel != null)
            {
                this.RemoveChild(stackLabel);
                stackLabel = null;
            }
            else
            {
                MidBoss.Items.Consumable consume = Item as MidBoss.Items.Consumable;
                if (consume != null && consume.IsStack)
                {
                    if (stackLabel == null)
                        CreateStackLabel();
                    // Sets the text straight away for any positive charge count; Update then
                    // refreshes it every frame.
                    stackLabel.Text = consume.Charges > 0 ? consume.Charges.ToStringInvariant() : "";
                }
                else if (stackLabel != null)
                {
                    this.RemoveChild(stackLabel);
                    stackLabel = null;
                }
            }
        }

        protected virtual void CreateStackLabel()
        {
            Galsavel.Framework.Xna.Fonts.Font font = Resources.GetFont("Bind Font");
            // A full-size label aligned bottom-right and click-through, so clicks still reach the
            // ItemLabel.
            stackLabel = new Galsavel.Framework.Xna.GUI.Widgets.Label(
                "0",
                font, font.DefaultSize, 4, 
                0, 
                Width, 
                Height, 
                Galsavel.Framework.Xna.GUI.Padding.Zero,
                false, false, false, false, false);
            stackLabel.TextAlign = Galsavel.Framework.Xna.GUI.TextAlign.BottomRight;
            stackLabel.ClickThrough = true;
            AddChild(stackLabel);
        }
        
    }
}
