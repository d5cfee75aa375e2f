/*
 * A widget for one inventory or equipment slot. It draws an item over a tinted background and
 * frame, keeps a count label for stacked consumables, and fills tooltips that can carry comparison
 * tips for equipped gear of the same slot. Setting Item runs ItemChanged, which adds or removes
 * the stack label, and then rebuilds the tooltip; Update then keeps the label text in step with
 * the item's charges. A drag goes from StartDrag through Drag to DraggedOutOfDeadZone and ends in
 * EndDrag. The flags selected, lit, dragging, deadzoned and HideItem are shared by the mouse
 * handlers and Render.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Items;
using Galsavel.Framework.Xna.Fonts;
using System.Linq;
using MidBoss.Combat;

namespace MidBoss.GUI
{
    public class ItemSlot : Widget
    {
        /// <summary>
        /// Shared by every slot and created once in the static constructor; Render switches to it
        /// only for palettized items.
        /// </summary>
        static Effect paletteEffect;
        /// <summary>
        /// Scales only the item sprite's alpha in Render, not the background or frame.
        /// </summary>
        protected float itemOpacity = 1;
        private Color backgroundColor;
        private Color frameColor;
        private IItem item;
        /// <summary>
        /// Hover highlight; MouseOver and MouseOut leave it alone while a drag is pending or in
        /// progress, so the slot does not flash as the cursor crosses it.
        /// </summary>
        private bool lit;
        protected bool selected;
        private ItemSlotType slotType;
        private int slotIndex;
        /// <summary>
        /// Created lazily and removed again by ItemChanged, so it is null whenever the item is not
        /// a stacked consumable or ShowStackLabel is off.
        /// </summary>
        private Label stackLabel;
        private bool showStackLabel = true;
        /// <summary>
        /// Set only once the pointer has left the dead zone; EndDrag reads it to decide whether
        /// OnDropItem fires.
        /// </summary>
        private bool dragging;
        /// <summary>
        /// True from StartDrag until the pointer moves more than 7 pixels from the grab point or
        /// the drag ends.
        /// </summary>
        private bool deadzoned;
        
        public static SourceTexture BackgroundTexture
        {
            get
            {
                return Resources.GetTexture("itemslot_background");
            }
        }
        
        public static SourceTexture FrameTexture
        {
            get
            {
                return Resources.GetTexture("itemslot_frame");
            }
        }
        
        public static SourceTexture FavoriteTexture
        {
            get
            {
                return Resources.GetTexture("item_favorite");
            }
        }

        public bool Selectable { get; set; }
        
        /// <summary>
        /// Wraps the inherited draggable field so it can be set from outside.
        /// </summary>
        public bool Draggable
        {
            get
            {
                return draggable;
            }
            set
            {
                draggable = value;
            }
        }

        public bool Throwable { get; set; }

        /// <summary>
        /// Raised by EndDrag only when the drag had left the dead zone, so a press-and-release in
        /// place never counts as a drop.
        /// </summary>
        public event Action<ItemSlot> OnDropItem;
        /// <summary>
        /// Raised once per drag, before the linked slot is hidden, so a handler can still set
        /// LinkedDragSlot.
        /// </summary>
        public event Action<ItemSlot> OnDragOutOfDeadZone;
        
        static ItemSlot()
        {
            paletteEffect = new PaletteEffect(Engine.Palette, Resources.Content);
        }

        public ItemSlot(int x, int y) : this(new Point(x, y))
        {
        }
        
        public ItemSlot(Point location) : this(null, location)
        {
        }
        
        public ItemSlot(string name, int x, int y) : this(name, new Point(x, y))
        {
        }
        
        /// <summary>
        /// The widget's bounds come from the background texture's size, so every slot is exactly
        /// one background tile.
        /// </summary>
        public ItemSlot(string name, Point location) : base(name, new Rectangle(location.X, location.Y, BackgroundTexture.Width, BackgroundTexture.Height))
        {
            backgroundColor = Color.Black;
            frameColor = Color.White;

            OnShowToolTip += ItemSlot_OnShowToolTip;
            
            ToolTipEnabled = true;
            // Zero delay and no fade-in make the tooltip appear as soon as the pointer is over the
            // slot.
            ToolTip.Delay = TimeSpan.Zero;
            ToolTip.FadeIn = false;
            ToolTip.Opacity = Engine.ToolTipOpacity;
            ToolTip.Color = Engine.Colors.ToolTipBackground;
            
            Selectable = true;
            Repositionable = false;
            ShowFrame = true;
        }

        /// <summary>
        /// Keeps the count text current while charges change without the Item itself being
        /// replaced. Charges of zero or less show an empty string, and the label text is only
        /// assigned when it differs. Removing the label is left to ItemChanged.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (ShowStackLabel)
            {
                Consumable consumable = Item as Consumable;
                
                if (consumable != null && consumable.IsStack)
                {
                    if (stackLabel == null)
                        CreateStackLabel();

                    string stackCount = consumable.Charges > 0 ? consumable.Charges.ToStringInvariant() : "";
                    
                    if (stackCount != stackLabel.Text)
                        stackLabel.Text = stackCount;
                }
            }
            
            return base.Update(currentTime);
        }

        /// <summary>
        /// Clearing dragging before EndDrag makes wasDragging false there, so hiding a slot
        /// mid-drag resets its state without raising OnDropItem.
        /// </summary>
        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);

            dragging = false;
            EndDrag();
        }
        
        /// <summary>
        /// A ParentToolTip is needed because ShowItemToolTip attaches comparison child tips to it;
        /// with any other widget type the comparison path is skipped.
        /// </summary>
        protected override ToolTipWidget CreateToolTipWidget()
        {
            return new ParentToolTip(ToolTip, 0, 0);
        }

        /// <summary>
        /// Fills toolTip from the item, optionally adds thrown damage, then syncs comparison child
        /// tips and copies the result into the parent tooltip. A null item clears the title and
        /// text and hides every child tip.
        /// </summary>
        public static void ShowItemToolTip(IItem item, ToolTipWidget toolTipWidget, ToolTip toolTip, bool throwable = false)
        {
            if (item != null)
            {
                IItem[] equipOfType = null;
                
                ParentToolTip pt = toolTipWidget as ParentToolTip;
                
                // Comparisons need all three: an equippable item, a ParentToolTip to hold the
                // child tips and a player whose equipment can be queried.
                if (item.ItemType == ItemType.Equippable && pt != null && Engine.Player != null)
                {
                    equipOfType = Engine.Player.Equipment.GetEquipmentOfType(item.EquipmentSlot, false).ToArray();
                    item.SetToolTip(toolTip, false, equipOfType);
                }
                else
                {
                    item.SetToolTip(toolTip, false);
                }
                
              
                if (throwable && Engine.Player != null && Engine.Player.Mobile != null)
                {
                    string str;

                    if (item.SpecialThrowEffect && !item.ShowThrowDamageDespiteSpecial)
                    {
                        str = "Special Thrown Effect";
                    }
                    else
                    {
                        // The damage line is appended under any existing text, with a newline only
                        // when text is already present, and its "Damage" wording is changed to
                        // "Thrown Damage".
                        var damage = ThrowAttack.GetThrowDamage(Engine.Player.Mobile, item, true);
                        str = toolTip.Text + (toolTip.Text.IsNullOrEmpty() ? "" : Environment.NewLine) + Ability.GetDamageString(damage.Item1, damage.Item2, BaseAttack.DamageTypeToString(DamageType.Physical), false, false, false).Replace("Damage", "Thrown Damage");
                    }

                    toolTip.Text = str;
                }
                
                toolTip.Opacity = Engine.ToolTipOpacity;
                toolTip.Color = Engine.Colors.ToolTipBackground;

                // Child tips are pooled. All are hidden first, then reused in order, and new ones
                // are added only when there are more equipped items than tips. The hovered item
                // itself is skipped. Example: two rings are equipped and one of them is hovered,
                // so only tip 0 is filled, with the other ring compared against the hovered one.
                if (equipOfType != null)
                {
                    if (Engine.Player != null && Engine.Player.Equipment != null)
                    {
                        // set all to visible = false
                        for (int i = 0 ; i < pt.ChildTips.Count ; i++)
                        {
                            pt.ChildTips[i].SetVisible(false);
                        }
                        
                        int count = 0;
                        foreach (var equipped in equipOfType)
                        {
                            if (equipped == item)
                                continue;
                            
                            if (count >= pt.ChildTips.Count)
                                pt.ChildTips.Add(new ComparisonToolTip(pt, toolTip.Clone()));
                            
                            var comparisonToolTip = pt.ChildTips[count];
                            equipped.SetToolTip(comparisonToolTip.ComparisonTip, true, item);
                            comparisonToolTip.SetVisible(true);
                            
                            count++;
                        }
                    }
                }
                else if (pt != null)
                {
                    for (int i = 0 ; i < pt.ChildTips.Count ; i++)
                    {
                        pt.ChildTips[i].SetVisible(false);
                    }
                }
                
                
                // Copying last makes the parent's own tooltip carry the final text, including the
                // thrown-damage line.
                if (pt != null)
                    toolTip.CopyTo(pt.GetToolTip());
            }
            else
            {
                toolTip.Text = null;
                toolTip.Title = null;
                
                ParentToolTip pt = toolTipWidget as ParentToolTip;
                
                if (pt != null)
                {
                    toolTip.CopyTo(pt.GetToolTip());
                    
                    for (int i = 0 ; i < pt.ChildTips.Count ; i++)
                    {
                        pt.ChildTips[i].SetVisible(false);
                    }
                }
            }
        }
        
        protected virtual void ItemSlot_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            ShowItemToolTip(item, ToolTipWidget, ToolTip, Throwable);        
        }
        
        protected override void MouseOver(int x, int y)
        {
            base.MouseOver(x, y);
            
            if (!dragging && !deadzoned)
                lit = true;
        }
        
        protected override void MouseOut(int x, int y)
        {
            base.MouseOut(x, y);
            
            if (!dragging && !deadzoned)
                lit = false;
        }
        
        /// <summary>
        /// Selection toggles only when Selectable is set, but the EquipWindow notification checks
        /// selected alone, so an already selected slot still notifies on click.
        /// </summary>
        public override void Click()
        {
            if (Selectable)
            {
                selected = !selected;
                base.Click();
            }

            if (selected && EquipWindow != null)
            {
                EquipWindow.SlotSelected(this);
                EquipWindow.UpdateItems();  
            }
        }
        
        /// <summary>
        /// A drag starts only on a slot holding an item. LinkedDragSlot is cleared so a link left
        /// from an earlier drag cannot be hidden by this one.
        /// </summary>
        protected override void StartDrag(int x, int y)
        {
            if (Item != null)
            {
                base.StartDrag(x, y);
                
                deadzoned = true;
                LinkedDragSlot = null;
            }
        }
        
        /// <summary>
        /// Measures the straight-line distance from the grab point. Example: a grab at (10,10) and
        /// the mouse at (15,15) gives about 7.07, which is over 7, so the drag leaves the dead
        /// zone. Because DraggedOutOfDeadZone clears deadzoned, it runs once per drag.
        /// </summary>
        protected override void Drag(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
        {
            base.Drag(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
            
            var mouse = new Vector2(x, y);
            var pos = grabPos.ToVector2();
            var dist = ( mouse - pos).Length();

            if (dist > 7 && deadzoned)
            {
                DraggedOutOfDeadZone();
            }
        }
        
        /// <summary>
        /// The order matters. The slot hides its item and drops its highlight and selection, the
        /// sound plays, and then the event fires. The linked slot is checked only after the
        /// handlers have run, since they may assign it.
        /// </summary>
        private void DraggedOutOfDeadZone()
        {
            deadzoned = false;
            dragging = true;
            
            lit = false;
            HideItem = true;
            
            Deselect();
            
            var dragSound = Resources.GetSound("sound_ui_drag");
            
            if (dragSound != null)
                dragSound.Play();
            
            if (OnDragOutOfDeadZone != null)
            {
                OnDragOutOfDeadZone(this);
            }
            
            if (LinkedDragSlot != null)
                LinkedDragSlot.HideItem = true;
        }
        
        /// <summary>
        /// wasDragging is captured before the flags are reset; otherwise OnDropItem could never
        /// fire. The highlight is restored if the pointer is still over the slot, and the link is
        /// cleared last, after the linked slot has been unhidden.
        /// </summary>
        protected override void EndDrag()
        {
            base.EndDrag();
            
            bool wasDragging = dragging;
            
            dragging = false;
            deadzoned = false;
            HideItem = false;
            
            if (LinkedDragSlot != null)
                LinkedDragSlot.HideItem = false;


            if (wasDragging && OnDropItem != null)
                OnDropItem(this);
            
            if (isMouseOver)
                lit = true;
            
            LinkedDragSlot = null;
        }
        
        public void Deselect()
        {
            selected = false;
        }
        
        /// <summary>
        /// Left empty because Render opens and closes its own sprite batch.
        /// </summary>
        protected override void BeginRender(SpriteBatch batch)
        {
        }
    
        /// <summary>
        /// The background tint builds up in order: a rarity mix for non-common items, then a white
        /// mix for selected (0.85) or lit (0.5), then a 0.33 scale on every channel, alpha
        /// included, when disabled. The tint is skipped while HideItem is set.
        /// </summary>
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            
            Color backgroundColor = this.backgroundColor;

            if (!HideItem)
            {
                if (item != null && item.RarityCategory != ItemRarity.Common)
                    backgroundColor = backgroundColor.Mix(Rarity.GetColor(item.RarityCategory), .4f);
                
                if (selected)
                    backgroundColor = backgroundColor.Mix(Color.White, 0.85f);
                else if (lit)
                    backgroundColor = backgroundColor.Mix(Color.White, 0.5f);
            }
            
            backgroundColor *= (IsDisabled ? .33f : 1f);

            IEquippable ie = item as IEquippable;
            
            if (ie != null && ie.IsCursed(true) && !HideItem)
            {
                // this will make it so half slots use a red version instead (left side is default version because color is applied)
                Color bgColor = this.backgroundColor.Mix(Engine.Colors.CursedColor, .4f);
                    
                if (selected)
                    bgColor = bgColor.Mix(Color.White, 0.85f);
                else if (lit)
                    bgColor = bgColor.Mix(Color.White, 0.5f);
                
                batch.Draw(BackgroundTexture, new Vector2(x, y), new Rectangle(0, 0, BackgroundTexture.Width / 2, BackgroundTexture.Height), backgroundColor * Opacity);
                // The right half starts at Width / 2 and takes the remaining Width - Width / 2, so
                // an odd width such as 33 splits 16 and 17 with no gap.
                batch.Draw(BackgroundTexture, new Vector2(x + BackgroundTexture.Width / 2, y), new Rectangle(BackgroundTexture.Width / 2, 0, BackgroundTexture.Width - BackgroundTexture.Width / 2, BackgroundTexture.Height), bgColor);
            }
            else
            {
                batch.Draw(BackgroundTexture, new Vector2(x, y), backgroundColor * Opacity);
            }
            
            // The stack label is a child widget, so its visibility is synced with HideItem here
            // rather than drawn by this method.
            if (stackLabel != null)
            {
                if (HideItem)
                    stackLabel.Hide(false);
                else
                    stackLabel.Show(false);
            }

            if (item != null && !HideItem)
            {
                if (item.Palettized)
                {
                    // Palettized items need the palette effect, which cannot be swapped inside a
                    // running batch. The batch is ended and restarted, then restored to alpha
                    // blending so the frame and favorite icon draw normally before the final End.
                    batch.End();
                    batch.Begin(SpriteSortMode.Immediate, paletteEffect);
                }

                Color itemColor = item.Color;
                // Only alpha is changed. Example: item alpha 1, itemOpacity 0.5 and a disabled
                // slot give 1 × 0.5 × 0.33 × 255 ≈ 42.
                itemColor.A = (byte)(itemColor.ToVector4().W * itemOpacity * (IsDisabled ? .33f : 1f) * 255);
                
                item.RenderInventory(batch, CenterOptions.Both, new Rectangle(x, y, Width, Height), 
                    itemColor);
                
                if (item.Palettized)
                {
                    batch.End();
                    batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                }
            }

            if (ShowFrame)
            {
                batch.Draw(FrameTexture, new Vector2(x, y), frameColor * Opacity);
            }

            // The icon sits 2 pixels inside the top-right corner, or hangs 2 pixels outside it
            // when clipping is not enforced.
            if (item != null && item.Favorite && !HideItem)
            {
                Vector2 favPos;

                // using enforce clipping check as it's only false when in a tile popup
                if (EnforceClipping)
                    favPos = new Vector2(x + Width - FavoriteTexture.Width - 2, y + 2);
                else
                    favPos = new Vector2(x + Width - FavoriteTexture.Width + 2, y - 2);
                
                batch.Draw(FavoriteTexture,
                    favPos, Color.White);
            }
            
            
            batch.End();
        }

        public void SetSlotOpacity(float opacity)
        {
            SetOpacity(opacity, false);
        }
        
        protected override void EndRender(SpriteBatch batch)
        {
        }
        
        /// <summary>
        /// Called when Item or ShowStackLabel changes. It creates or refreshes the label for a
        /// stacked consumable, and removes it and nulls the field in every other case so Update
        /// will not touch a stale label.
        /// </summary>
        protected virtual void ItemChanged()
        {
            if (item != null && ShowStackLabel)
            {
                Consumable consumable = Item as Consumable;
                
                if (consumable != null && consumable.IsStack)
                {
                    if (this.stackLabel == null)
                    {
                        CreateStackLabel();
                    }
                    
                    this.stackLabel.Text = consumable.Charges > 0 ? consumable.Charges.ToStringInvariant() : "";
                }
                else
                {
                    if (this.stackLabel != null)
                    {
                        RemoveChild(this.stackLabel);
                        this.stackLabel = null;
                    }
                }
            }
            else
            {
                if (this.stackLabel != null)
                {
                    RemoveChild(this.stackLabel);
                    this.stackLabel = null;
                }
            }
        }
        
        /// <summary>
        /// The label covers the whole slot, with a 4-pixel x offset, and aligns bottom-right so the
        /// count sits in the corner.
        /// </summary>
        protected virtual void CreateStackLabel()
        {
            Font font = Resources.GetFont("Bind Font");
            this.stackLabel = new Label("0", font, font.DefaultSize, 4, 0, Width, Height);
            this.stackLabel.TextAlign = TextAlign.BottomRight;
            stackLabel.ClickThrough = true;
            AddChild(stackLabel);
            
            
        }
        
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }
        
        public Color FrameColor
        {
            get
            {
                return frameColor;
            }
            set
            {
                frameColor = value;
            }
        }

        /// <summary>
        /// Only a real change rebuilds the stack label and tooltip; assigning the same item again
        /// has no effect beyond the assignment.
        /// </summary>
        public IItem Item
        {
            get
            {
                return item;
            }
            set
            {
                if (item != value)
                {
                    item = value;

                    ItemChanged();
                    
                    // call toolTip event to update item.
                    ItemSlot_OnShowToolTip(this, ToolTip);
                }
                else
                {
                    item = value;
                }
                
            }
        }
        
        public bool Selected
        {
            get
            {
                return selected;
            }
        }
        
        /// <summary>
        /// Null unless the slot's parent is an EquipWindow, in which case Click notifies it.
        /// </summary>
        public EquipWindow EquipWindow
        {
            get
            {
                return Parent as EquipWindow;
            }
        }
        
        public ItemSlotType SlotType
        {
            get
            {
                return slotType;
            }
            set
            {
                slotType = value;
            }
        }
        
        public int SlotIndex
        {
            get
            {
                return slotIndex;
            }
            set
            {
                slotIndex = value;
            }
        }
        
        /// <summary>
        /// Changing the flag reruns ItemChanged, so the label appears or is removed at once instead
        /// of on the next Update.
        /// </summary>
        public bool ShowStackLabel
        {
            get
            {
                return showStackLabel;
            }
            set
            {
                if (showStackLabel != value)
                {
                    showStackLabel = value;
                    
                    ItemChanged();
                }
            }
        }
        
        /// <summary>
        /// Exposes the inherited grab point that Drag measures the dead zone against.
        /// </summary>
        public Point GrabPos
        {
            get
            {
                return grabPos;
            }
        }

        public bool ShowFrame
        {
            get;
            set;
        }
        
        public bool Lit
        {
            get
            {
                return lit;
            }
            set
            {
                lit = value;
            }
        }

        public bool Dragging
        {
            get
            {
                return dragging;
            }
        }

        /// <summary>
        /// Set while the item is being dragged. Render then skips the item, its tints, the cursed
        /// split and the favorite icon, and hides the stack label.
        /// </summary>
        public bool HideItem { get; set; }
        
        /// <summary>
        /// Another slot whose item is hidden and restored together with this one during a drag; it
        /// is cleared when a drag starts and when it ends.
        /// </summary>
        public ItemSlot LinkedDragSlot { get; set; }
    }
}
