/*
 * Runs the player's equipment window: form combo boxes, equipment slots, a three-row inventory
 * grid, favorite and salvage toggles, currency and cratefish counters, and a stats column that
 * only shows when the window is widened. Right-click, double-click and drag-and-drop on slots lead
 * into EquipOrUse, SlotSelected or DropItem. These change target.Inventory and target.Equipment,
 * then call UpdateItems, which copies both collections back into the slots by their "slotN" and
 * "equipN" names. Each Update re-syncs items, keybind labels and forms, and compares the equipped
 * forms with the last Commit snapshot to add or remove a SoulFatigue stack. The favorite and
 * salvage modes pass a callback to one shared click capturer, and StopCapture is the single place
 * that undoes its pointer, checkbox and disabled-slot state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidBoss.Convo;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI.TutorialMessages;
using MidBoss.Items;
using MidBoss.Items.Potions;
using MidBoss.Items.Tomes;
using MidBoss.Items.Upgrades;
using MidBoss.PC;

namespace MidBoss.GUI
{
    public class EquipWindow : MidBossWindow
    {
        /// <summary>
        /// The player whose forms, inventory and equipment this window edits; nearly every method
        /// reads and writes its collections directly.
        /// </summary>
        private Player target;
        /// <summary>
        /// One combo box per form slot, indexed like target.EquippedForms; comboBox_OnValueChanged
        /// finds a box's position in this array to know which form slot to set.
        /// </summary>
        private ComboBox[] forms;
        private Padding padding;
        /// <summary>
        /// Entry appended at the end of every form dropdown; picking it clears that form slot.
        /// </summary>
        private string noneString;
        /// <summary>
        /// Placeholder text for a form combo with no form. SetFormComboText dims it, and
        /// comboBox_OnValueChanged treats this exact text as "no form".
        /// </summary>
        private string emptyFormComboText;

        /// <summary>
        /// The mobile the form combos were last laid out for; Update compares target.Mobile against
        /// it and reruns UpdateForms when they differ.
        /// </summary>
        private IMobile mobile;

        /// <summary>
        /// Widths fixed in the constructor. IsCollapsed compares the current Width with
        /// collapsedWidth, so the window width should only ever be set to collapsedWidth or
        /// fullWidth.
        /// </summary>
        private int collapsedWidth;
        private int fullWidth;
        private int collapsedClientWidth;

        /// <summary>
        /// Overlay shared by favorite, salvage and SelectItem that intercepts the next slot click.
        /// Each start first removes it from the GUI, so a new capture replaces the old one instead
        /// of stacking on it.
        /// </summary>
        private EquipWindowClickCapturer capturer;

        /// <summary>
        /// Linked both ways (the constructor sets its EquipWindow). It is expanded while this
        /// window is shown and collapsed when it is hidden, and drops onto its shortcuts assign
        /// items.
        /// </summary>
        private ItemQuickbar itemQuickbar;

        /// <summary>
        /// Snapshot of target.EquippedForms taken by Commit and read by CheckSoulFatigue; while
        /// null, the fatigue check does nothing.
        /// </summary>
        private PC.Form[] committedForms;

        /// <summary>
        /// True while a SoulFatigue stack has been added for the current uncommitted change, so one
        /// change adds one stack and reverting it removes one.
        /// </summary>
        private bool formsChanged;

        /// <summary>
        /// Both counters are right-aligned to the inventory grid by UpdateItems; their tooltips are
        /// rebuilt each time they are shown.
        /// </summary>
        private Label currencyLabel;
        private Label cratefishLabel;

        /// <summary>
        /// Kept because RearrangeInventorySlots places the grid rows below this label's bottom
        /// edge.
        /// </summary>
        private Label lblInventory;

        /// <summary>
        /// Switches the window between collapsedWidth and fullWidth; the IsCollapsed setter clicks
        /// it to change state.
        /// </summary>
        private CollapseWidget collapseButton;

        /// <summary>
        /// The equipment window: the equipped forms, the equipment slots, the inventory (three rows, with
        /// room for the slots the backpack and the bag of holding add), the favorite check, the money, and
        /// on the right, behind the collapse button, the stats the equipment changes.
        /// </summary>
        public EquipWindow(Player target, Font font, float ptSize, ContentManager content, StatusMenu statusMenu, Color color, ItemQuickbar itemQuickbar)
            : base(color, 0, 0, 1, 1)
        {
            // Pixel gap between neighbouring slots, both across and down; RearrangeInventorySlots
            // repeats the same value, so the two must match.
            const int slotPadding = 10;
            const int formSlots = Player.FormSlots;
            // The inventory grid is always three rows tall, and each inventory upgrade adds three
            // slots, that is one column.
            const int rows = 3;

            this.target = target;
            this.itemQuickbar = itemQuickbar;
            // Back-reference so the quickbar can call into this window.
            itemQuickbar.EquipWindow = this;
            Font = font;
            // A point size of zero means the font's default size.
            FontSize = ptSize != 0f ? ptSize : font.DefaultSize;
            padding = new Padding(8);
            noneString = "(none)";
            emptyFormComboText = "Empty slot";
            capturer = new EquipWindowClickCapturer(this);
            OnHide += EquipWindow_OnHide;

            int slotWidth = ItemSlot.BackgroundTexture.Width;
            // Row height for the form combos: the font's line height plus 6 pixels.
            int lineHeight = font.GetLineSize(FontSize) + 6;

            // Room for every inventory slot the upgrades can add, three more each.
            int maxSlots = target.Inventory.Length
                + (target.Flags.Contains(GameFlags.Backpack) ? 0 : rows)
                + (target.Flags.Contains(GameFlags.BagOfHolding) ? 0 : rows);
            // Ceiling division into three rows. For example, an inventory of 12 with neither
            // upgrade gives maxSlots 12 + 3 + 3 = 18 and (18 + 2) / 3 = 6 columns; 19 slots would
            // give 7.
            int columns = (maxSlots + rows - 1) / rows;
            // The client is the whole window: the inventory and equipment are centered in it.
            collapsedClientWidth = Math.Max(columns * (slotWidth + slotPadding) - slotPadding,
                target.Equipment.Length * (slotWidth + slotPadding) - slotPadding) + padding.X;
            // No frame is added, so the collapsed window width equals the client width.
            collapsedWidth = collapsedClientWidth;

            var lblForms = new Label("Forms", font, padding.Left, padding.Top, true, false, false);
            AddChild(lblForms);
            // Placed at the right padding edge, then shifted left by its own width so that its
            // right edge sits on that line.
            collapseButton = new CollapseWidget(content, collapsedWidth - padding.Right, padding.Top);
            collapseButton.SetX(collapseButton.X - collapseButton.Width);
            collapseButton.OnClick += collapseButton_OnClick;
            AddChild(collapseButton);

            forms = new ComboBox[formSlots];
            // Two combos per row: half of what is left after the outer padding and the gap between
            // the two columns.
            int formWidth = (collapsedClientWidth - padding.X - padding.Left) / 2;
            for (int i = 0; i < formSlots; i++)
            {
                // Even indexes fill the left column and odd ones the right, and i / 2 picks the
                // row; index 3, for example, is the right box of the second row.
                var combo = new ComboBox(font, FontSize, padding.Left + (i % 2) * (formWidth + padding.Left),
                    lblForms.Bottom + (i / 2) * (lineHeight + 2), formWidth, lineHeight, "form" + i);
                combo.OnValueChanged += comboBox_OnValueChanged;
                combo.OnShowItems += comboBox_OnShowItems;
                // Starts as the dimmed placeholder; UpdateForms at the end of the constructor
                // writes the real form names.
                SetFormComboText(combo, emptyFormComboText);
                AddChild(combo);
                forms[i] = combo;
            }

            var lblEquipment = new Label("Equipment", font, padding.Left, forms[formSlots - 1].Bottom + padding.Top, true, false, false);
            AddChild(lblEquipment);
            // Centers the equipment row by splitting the leftover client width evenly on both
            // sides.
            int equipX = (collapsedClientWidth - (target.Equipment.Length * (slotWidth + slotPadding) - slotPadding)) / 2;
            for (int i = 0; i < target.Equipment.Length; i++)
            {
                var position = new Point(equipX + i * (slotWidth + slotPadding), lblEquipment.Bottom + slotPadding);
                // Offhand slots get the OffhandSlot subclass and all others a plain ItemSlot. The
                // "equipN" name is how UpdateItems and drag linking find a slot, and SlotIndex
                // maps it back to target.Equipment.
                ItemSlot slot = target.Equipment.GetSlotType(i) == EquipmentSlot.OffHand
                    ? new OffhandSlot("equip" + i, position)
                    : new ItemSlot("equip" + i, position);
                slot.SlotType = ItemSlotType.Equipment;
                slot.SlotIndex = i;
                slot.OnDoubleClick += equipSlot_OnActivate;
                AddSlot(slot);
            }

            lblInventory = new Label("Inventory", font, padding.Left, lblEquipment.Bottom + slotPadding + slotWidth + padding.Top, true, false, false);
            AddChild(lblInventory);
            // Builds every slot the upgrades could ever need up front. Slots past the current
            // inventory length start hidden, and IncreaseInventorySpace reveals them three at a
            // time in the order they were added.
            for (int i = 0; i < maxSlots; i++)
            {
                var slot = new ItemSlot("slot" + i, 0, 0);
                slot.SlotType = ItemSlotType.Inventory;
                slot.SlotIndex = i;
                slot.OnDoubleClick += inventorySlot_OnActivate;
                AddSlot(slot);

                if (i >= target.Inventory.Length)
                {
                    slot.Hide(false);
                }
            }
            // Lays out only the visible slots, so the grid starts as narrow as the current
            // inventory.
            RearrangeInventorySlots();

            // The favorite row sits under three full rows of slots, however many columns are
            // visible.
            int bottomY = lblInventory.Bottom + slotPadding + rows * (slotWidth + slotPadding);
            var chkFavorite = new CheckMark("chkFavorite", padding.Left, bottomY,
                content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), false);
            chkFavorite.SetSize(18, 18);
            chkFavorite.OnCheck += chkFavorite_OnCheck;
            AddChild(chkFavorite);
            var lblFavorite = new Label("lblFavorite", "Favorite", font, chkFavorite.Right, chkFavorite.Y) { TextPadding = new Padding(4, 0, 0, 0) };
            // Clicking the label toggles the check, which in turn fires chkFavorite_OnCheck.
            lblFavorite.OnClick += w => chkFavorite.Checked = !chkFavorite.Checked;
            AddChild(lblFavorite);
            var bindFont = Resources.GetFont("Bind Font");
            // Starts empty; UpdateKeybinds fills in the bound key, moves it along with the
            // favorite row and shows or hides it.
            AddChild(new Label("lblFavoriteKeybind", "", bindFont, lblFavorite.Right - (Engine.PixelFont ? 4 : 6), lblFavorite.Y) { TextPadding = Padding.Zero, ClickThrough = true });

            // X is left at 0 here; each UpdateItems call sets the text and right-aligns both
            // counters to the grid.
            currencyLabel = new Label("", font, 0, bottomY, false, false, false);
            currencyLabel.ToolTipEnabled = true;
            currencyLabel.OnShowToolTip += currencyLabel_OnShowToolTip;
            AddChild(currencyLabel);
            cratefishLabel = new Label("", font, 0, bottomY, false, false, false);
            cratefishLabel.ToolTipEnabled = true;
            cratefishLabel.OnShowToolTip += cratefishLabel_OnShowToolTip;
            AddChild(cratefishLabel);

            // The stats beside the window, shown when it is expanded.
            int statsY = padding.Top;
            int statsWidth = 0;
            // Stat widgets are stacked down a column starting at collapsedWidth, beyond the
            // collapsed right edge, so they only appear once the window is widened to fullWidth.
            foreach (var stat in statusMenu.GetEquipStats())
            {
                stat.SetPosition(collapsedWidth, statsY);
                AddChild(stat);
                statsY = stat.Bottom;
                statsWidth = Math.Max(statsWidth, stat.Width);
            }
            // Full width is the collapsed width plus the widest stat widget plus right padding.
            fullWidth = collapsedWidth + statsWidth + padding.Right;

            // The window starts collapsed, and its height ends below the favorite row.
            SetSize(collapsedWidth, Math.Max(chkFavorite.Bottom, lblFavorite.Bottom) + padding.Bottom);
            UpdateForms();
        }

        /// <summary>
        /// Every equipment and inventory slot is registered through here, so all of them share the
        /// same drop, right-click and drag-link handlers and are draggable.
        /// </summary>
        private void AddSlot(ItemSlot slot)
        {
            slot.OnMouseUp += slot_OnMouseUp;
            slot.OnDropItem += slot_OnDrop;
            slot.OnDragOutOfDeadZone += slot_OnDragOutOfDeadZone;
            slot.Draggable = true;
            AddChild(slot);
        }

        /// <summary>
        /// Runs on every Update. It moves the favorite row, and the salvage row once
        /// InitSalvageOMatic has added it, to line up with the leftmost visible inventory slot,
        /// whose position shifts as the grid widens. It also refreshes the bracketed key names.
        /// </summary>
        private void UpdateKeybinds()
        {
            Widget w;
            Label favoriteLabel = null;
            if (NamedChildren.TryGetValue("lblFavoriteKeybind", out w))
            {
                var lbl = w as Label;
                if (lbl != null)
                {
                    // X of the leftmost visible inventory slot. The check, label and keybind label
                    // all move by the same offset, so the spacing between them is kept.
                    var favStart = (from slot in Children
                        where slot != null && slot.Name.StartsWith("slot") && slot.Visible
                        orderby slot.X
                        select slot.X).FirstOrDefault();
                    var offset = favStart - NamedChildren["chkFavorite"].X;
                    NamedChildren["chkFavorite"].SetX(NamedChildren["chkFavorite"].X + offset);
                    NamedChildren["lblFavorite"].SetX(NamedChildren["lblFavorite"].X + offset);
                    lbl.SetX(lbl.X + offset);

                    favoriteLabel = (Label)NamedChildren["lblFavorite"];

                    // Only the first binding is shown; a binding whose key is None clears the
                    // text.
                    var bind = Options.GetBindings(InputTypes.Favorite).FirstOrDefault();
                    if (bind.Key == Keys.None)
                    {
                        lbl.Text = "";
                    }
                    else
                    {
                        lbl.Text = "[" + bind.ToString(true, true) + "]";
                    }
                    // The keybind label follows the global ShowKeyBinds setting and is shown or
                    // hidden only when its state differs.
                    if (Engine.ShowKeyBinds)
                    {
                        if (!lbl.Visible)
                        {
                            lbl.Show();
                        }
                    }
                    else
                    {
                        if (lbl.Visible)
                        {
                            lbl.Hide();
                        }
                    }
                }
            }

            if (NamedChildren.TryGetValue("lblSalvageKeybind", out w))
            {
                var lbl = w as Label;
                if (lbl != null)
                {
                    if (favoriteLabel != null)
                    {
                        // Keeps the salvage row 43 pixels right of the favorite label, the same
                        // spacing InitSalvageOMatic used when it built the row.
                        var salvageOffset = favoriteLabel.Right + 43 - NamedChildren["chkSalvage"].X;
                        NamedChildren["chkSalvage"].SetX(NamedChildren["chkSalvage"].X + salvageOffset);
                        NamedChildren["lblSalvage"].SetX(NamedChildren["lblSalvage"].X + salvageOffset);
                        lbl.SetX(lbl.X + salvageOffset);
                    }

                    var bind = Options.GetBindings(InputTypes.Salvage).FirstOrDefault();
                    if (bind.Key == Keys.None)
                    {
                        lbl.Text = "";
                    }
                    else
                    {
                        lbl.Text = "[" + bind.ToString(true, true) + "]";
                    }

                    if (Engine.ShowKeyBinds)
                    {
                        if (!lbl.Visible)
                        {
                            lbl.Show();
                        }
                    }
                    else
                    {
                        if (lbl.Visible)
                        {
                            lbl.Hide();
                        }
                    }
                }
            }
        }               

        /// <summary>
        /// Keyboard entry point that salvages whatever item is under the mouse. It does nothing
        /// during a drag, while the GUI is modal, while this window is disabled, or until the
        /// SalvageOMatic upgrade is unlocked.
        /// </summary>
        public void SalvageItem()
        {
            if (GuiManager.DragWidget != null)
            {
                return;
            }

            if (Engine.GUI.Modal || IsDisabled)
            {
                return;
            }

            // The match is on the exact type, and it reads the engine's player rather than target.
            var hasSalvageOMatic = Engine.Player.UnlockedUpgrades.Where(u => (u != null) && (u.GetType() == typeof (SalvageOMatic))).Count() > 0;

            if (!hasSalvageOMatic)
            {
                return;
            }

            var slot = GetMouseOverSlot(true);
            if (slot != null)
            {
                SalvageItem(slot);
            }
        }

        /// <summary>
        /// Salvages one slot's item, asking first when the item is risky, and refuses with a log
        /// line and a sound when CanScrapItem rejects it or there is no room for new scrap.
        /// </summary>
        private void SalvageItem(ItemSlot slot)
        {
            if (slot.Item == null)
            {
                return;
            }

            var item = slot.Item;

            if (!CanScrapItem(slot))
            {
                GameLog.Write("Cannot salvage that.");
                Resources.GetSound("sound_nope").Play();
                return;
            }

            // Any one of three conditions triggers the confirmation prompt: the item is equipped,
            // it is marked favorite, or its rarity is Epic or higher.
            var warn = false;
            if ((slot.Name != null) && (slot.SlotType == ItemSlotType.Equipment))
            {
                warn = true;
            }

            if (item.Favorite)
            {
                warn = true;
            }

            if (item.RarityCategory >= ItemRarity.Epic)
            {
                warn = true;
            }

            // An existing Scrap stack absorbs the yield, so no free inventory slot is needed in
            // that case.
            var hasScrap = target.Inventory.ContainsType(typeof (Scrap));

            var consumable = item as Consumable;
            // With no scrap yet and a full inventory, only an inventory slot whose item is not a
            // multi-charge stack may be salvaged, because removing it frees the slot the new scrap
            // goes into. An equipped item or a stack that only loses one charge would leave no
            // room.
            if (!hasScrap && target.Inventory.GetEmptySlot() < 0)
            {
                if (!slot.Name.StartsWith("slot") || ((consumable != null) && (consumable.IsStack && (consumable.Charges > 1))))
                {
                    GameLog.Write("Cannot salvage item, inventory full.");
                    Resources.GetSound("sound_nope").Play();
                    return;
                }                
            }

            // Deferred so it can run immediately or from the prompt's accept handler. It uses
            // slot, item, hasScrap and consumable as they were when the checks above ran.
            Action doScrap = () =>
            {
                var scrapReturn = 0.7142857142857143;
                // Yield is the item's cost clamped at zero, times scrapReturn, divided by 5, then
                // rounded by Calc.Round. For example, a cost of 35 gives 35 × 0.7142857… = 25, and
                // 25 / 5 = 5 scrap; a cost of 0 gives none.
                var value = Math.Max(0, item.CalculateCost(true));
                var scrapCount = (value*scrapReturn)/5.0;
                var count = Calc.Round(scrapCount);
                Scrap scrap = null;
                // hasScrap was decided before any prompt. If no Scrap item is found at this point,
                // scrap stays null and nothing is added.
                if (hasScrap)
                {
                    foreach (var i in target.Inventory)
                    {
                        if ((i != null) && (i.GetType() == typeof (Scrap)))
                        {
                            scrap = (Scrap) i;
                            break;
                        }
                    }
                    if (scrap != null)
                    {
                        scrap.Charges += count;
                    }
                }
                else if (count > 0)
                {
                    // A new Scrap entity is spawned only for a positive yield, so a worthless item
                    // is simply destroyed.
                    scrap = (Scrap)Spawner.SpawnEntity("Scrap");
                    scrap.Charges = count;
                }


                // A stacked consumable with more than one charge loses a single charge. Anything
                // else is removed from the collection its slot shows and despawned.
                if ((consumable != null) && (consumable.IsStack && (consumable.Charges > 1)))
                {
                    consumable.Charges--;
                }
                else
                {
                    if (slot.SlotType == ItemSlotType.Inventory)
                    {
                        target.Inventory.Remove(item);
                    }
                    else
                    {
                        target.Equipment.Unequip(item);
                    }
                    item.Despawn();
                }

                // The new scrap is added only after the source item has left, which is what frees
                // a slot when the inventory was full.
                if (!hasScrap && (scrap != null))
                {
                    target.Inventory.Add(scrap);
                }

                Scrap.PlayScrapSound();

                UpdateItems();
            };

            // The prompt calls doScrap only on accept; Cancel leaves everything unchanged.
            if (warn)
            {
                var prompt = new SimplePrompt("Really turn " + Item.GetColoredName(item) + " into scrap? This can't be undone!", "OK", "Cancel");
                prompt.OnAccept += (w) => doScrap();
                Engine.GUI.Add(prompt);
                prompt.ShowDialog();
            }
            else
            {
                doScrap();
            }
        }

        /// <summary>
        /// Keyboard entry point that toggles favorite on the item under the mouse. It uses the same
        /// drag, modal and disabled guards as SalvageItem but needs no upgrade.
        /// </summary>
        public void FavoriteItem()
        {
            if (GuiManager.DragWidget != null)
            {
                return;
            }

            if (Engine.GUI.Modal || IsDisabled)
            {
                return;
            }

            var slot = GetMouseOverSlot(true);
            if (slot != null)
            {
                FavoriteItem(slot);
            }
        }

        /// <summary>
        /// Flips the item's Favorite flag, which SalvageItem checks to decide whether to ask for
        /// confirmation, and refreshes the slots.
        /// </summary>
        private void FavoriteItem(ItemSlot slot)
        {
            if ((slot != null) && (slot.Item != null))
            {
                slot.Item.Favorite = !slot.Item.Favorite;
                var sound = Resources.GetSound("sound_ui_click");
                if (sound != null)
                {
                    sound.Play();
                }
                UpdateItems();
            }
        }

        /// <summary>
        /// Places visible "slotN" children in a centered grid three rows tall, filling row by row
        /// in index order from slot0. The column count is the number of visible slots divided by
        /// three. For example, 15 visible slots make 5 columns, with a total width of 5 slot widths
        /// plus 4 gaps of 10.
        /// </summary>
        public void RearrangeInventorySlots()
        {
            int slotWidth = ItemSlot.BackgroundTexture.Width;
            int slotPadding = 10;

            // The window is three tall
            int slotWidthNum = base.NamedChildren.Where(kvp => kvp.Key.StartsWith("slot") && kvp.Value.Visible).Count() / 3;

            int totalWidth = slotWidthNum * slotWidth + ((slotWidthNum - 1) * slotPadding);
            
            int slotNumIndex = 0;
            for(int h = 0; h < 3; h++)
            {
                for(int w = 0; w < slotWidthNum; w++)
                {
                    ItemSlot slot = (ItemSlot)NamedChildren["slot" + slotNumIndex];

                    // Centering uses CollapsedClientWidth, so the grid stays in place when the
                    // stats column is expanded.
                    slot.SetPosition((CollapsedClientWidth - totalWidth) / 2 + w * (slotWidth + slotPadding), lblInventory.Bottom + slotPadding + h * (slotWidth + slotPadding));

                    slotNumIndex++;
                }
            }
        }

        /// <summary>
        /// Each upgrade has its own flag, so IncreaseInventorySpace enlarges the inventory only
        /// once per upgrade.
        /// </summary>
        public void InitBackpack()
        {
            IncreaseInventorySpace(GameFlags.Backpack);
        }
        public void InitBagOfHolding() 
        {
            IncreaseInventorySpace(GameFlags.BagOfHolding); 
        }
        
        /// <summary>
        /// One-time merge when the potion pouch is gained; the flag is set first, so later calls
        /// return at once. For each stackable potion class, the first one in inventory order
        /// receives the combined count, and later potions of that class are cleared and despawned.
        /// </summary>
        public void MergePotions()
        {
            if (target.Flags.Contains(GameFlags.PotionPouch))
            {
                return;
            }
            target.Flags.Add(GameFlags.PotionPouch);

            var types = new HashSet<Type>();
            for (var i = 0; i < target.Inventory.Length; i++)
            {
                var potion = target.Inventory[i] as BasePotion;
                if (potion != null && potion.IsStack)
                {
                    if (types.Contains(potion.GetType()))
                    {
                        // Reached only for later copies, because a class is added to types once
                        // its first potion has been totalled.
                        target.Inventory[i] = null;
                        potion.Despawn();
                    }
                    else
                    {
                        // Counts every potion of this class, this one included, with charges of 0
                        // or 1 counted as one. For example, stacks of 3, 1 and 0 charges total 3 +
                        // 1 + 1 = 5, which is stored on the first.
                        var count = 0;
                        for (var j = 0; j < target.Inventory.Length; j++)
                        {
                            if (target.Inventory[j] != null && target.Inventory[j].GetType() == potion.GetType())
                            {
                                var potionCharges = ((Consumable)target.Inventory[j]).Charges;
                                count += potionCharges <= 1 ? 1 : potionCharges;
                            }
                        }
                        potion.Charges = count;
                        types.Add(potion.GetType());
                    }
                }
            }

            UpdateItems();
        }
        
        /// <summary>
        /// Same one-time merge as MergePotions, but keyed on the PocketLibrary flag, with tomes
        /// grouped by their Ability value instead of by class.
        /// </summary>
        public void MergeTomes()
        {
            if (target.Flags.Contains(GameFlags.PocketLibrary))
            {
                return;
            }
            target.Flags.Add(GameFlags.PocketLibrary);

            var types = new HashSet<Ability>();
            for (var i = 0; i < target.Inventory.Length; i++)
            {
                var tome = target.Inventory[i] as Tome;
                if (tome != null && tome.IsStack)
                {
                    if (types.Contains(tome.Ability))
                    {
                        target.Inventory[i] = null;
                        tome.Despawn();
                    }
                    else
                    {
                        var count = 0;
                        for (var j = 0; j < target.Inventory.Length; j++)
                        {
                            var otherTome = target.Inventory[j] as Tome;
                            if (otherTome != null && otherTome.Ability == tome.Ability)
                            {
                                var tomeCharges = otherTome.Charges;
                                count += tomeCharges <= 1 ? 1 : tomeCharges;
                            }
                        }
                        tome.Charges = count;
                        types.Add(tome.Ability);
                    }
                }
            }

            UpdateItems();
        }
        
        /// <summary>
        /// Adds three inventory slots once per flag while keeping each item in its visual row.
        /// Starting from a 12-slot snapshot (4 per row), the resize to 15 gives increment (15 − 1)
        /// / 3 = 4. Nulls are inserted at 4, 9 and 14, so each row of 5 keeps its old items and
        /// gains an empty slot at its right end.
        /// </summary>
        public void IncreaseInventorySpace(GameFlags flag)
        {
            if (!target.Flags.Contains(flag))
            {
                var tempList = target.Inventory.ToList();
                target.Flags.Add(flag);
                target.Inventory.ChangeSize(target.Inventory.Length + 3);

                var increment = ((target.Inventory.Length - 1) / 3);
                for (var i = increment; i <= target.Inventory.Length; i += increment + 1)
                {
                    tempList.Insert(i, null);
                }

                // Copies the widened snapshot back slot by slot.
                for (var i = 0; i < target.Inventory.Length; i++)
                {
                    target.Inventory[i] = tempList[i];
                }
            }

            // Showing the next three hidden slots, in the order they were added as children, runs
            // whether or not the flag was new. After that the grid is re-laid out and the items
            // re-synced.
            var slotsToShow = from kvp in base.NamedChildren
                              where kvp.Key.StartsWith("slot") && !kvp.Value.Visible
                              orderby Children.IndexOf(kvp.Value)
                              select kvp.Value;
            foreach (var w in slotsToShow.Take(3))
            {
                w.Show(false);
            }

            RearrangeInventorySlots();

            UpdateItems();
        }
        
        /// <summary>
        /// Adds the salvage check, label and keybind label 43 pixels right of the favorite label.
        /// Checking the box starts salvage capture and unchecking it stops capture.
        /// </summary>
        public void InitSalvageOMatic()
        {
            var check = new CheckMark("chkSalvage", NamedChildren["lblFavorite"].Right + 43, NamedChildren["chkFavorite"].Y,
                    Resources.Content.LoadTexture("widgets/checkoff"),
                    Resources.Content.LoadTexture("widgets/checkon"), false)
            { Width = 18, Height = 18 };
            var name = new Label("lblSalvage", "Salvage", Font, check.Right, check.Y) { TextPadding = new Padding(4, 0, 0, 0) };
            var keyBind = new Label("lblSalvageKeybind", "", Resources.GetFont("Bind Font"), name.Right - (Engine.PixelFont ? 4 : 6), name.Y) { TextPadding = Padding.Zero, ClickThrough = true };
            AddChild(check);
            check.OnCheck += (src, val) =>
            {
                if (val)
                {
                    Salvage();
                }
                else
                {
                    if (IsCapturing)
                    {
                        StopCapture();
                    }
                }
            };
            AddChild(name);
            // When the box is already checked, clicking the label ends the capture instead of
            // toggling it; StopCapture then unchecks the box itself.
            name.OnClick += (w) =>
            {
                if (check.Checked)
                {
                    if (IsCapturing)
                    {
                        StopCapture();
                    }
                }
                else
                {
                    check.Checked = true;
                }
            };
            name.ToolTipEnabled = check.ToolTipEnabled = true;
            name.ToolTip.Opacity = check.ToolTip.Opacity = Engine.ToolTipOpacity;
            name.ToolTip.Color = check.ToolTip.Color = Engine.Colors.ToolTipBackground;
            name.ToolTip.Text = check.ToolTip.Text = "Salvage items and turn them into scrap. Warnings are given for favorite items, equipped items, and items of epic rarity or higher. Salvaging items cannot be undone.";
            name.ToolTip.Delay = check.ToolTip.Delay = TimeSpan.FromSeconds(1);
            AddChild(keyBind);
        }

        /// <summary>
        /// General pick-a-slot mode for callers. It sets the pointer and starts the capturer with a
        /// wrapper that runs click and then StopCapture, unless endAfterClick is false. cancel, the
        /// equipment flag and the eligibility filter are passed to the capturer.
        /// </summary>
        public void SelectItem(MousePointer pointer, Action<ItemSlot> click, Action cancel = null, bool allowEquipmentClicks = true, bool endAfterClick = true, Func<ItemSlot, bool> isEligibleItem = null)
        {
            if (Engine.GUI.Widgets.Contains(capturer))
            {
                Engine.GUI.Remove(capturer, false);
            }

            ((Manager)((GameMode)Conversation.Game).Manager).SetPointer(pointer);
            capturer.Start((slot) =>
            {
                if (click != null)
                {
                    click(slot);
                }
                if (endAfterClick)
                {
                    StopCapture();
                }
            }, cancel, allowEquipmentClicks, isEligibleItem);
        }

        /// <summary>
        /// Starts salvage capture with CanScrapItem as the filter. Unlike SelectItem's wrapper,
        /// this callback does not call StopCapture itself.
        /// </summary>
        private void Salvage()
        {
            if (Engine.GUI.Widgets.Contains(capturer))
            {
                Engine.GUI.Remove(capturer, false);
            }

            ((Manager)((GameMode)Conversation.Game).Manager).SetPointer(MousePointer.Salvage);
            capturer.Start((slot) => SalvageItem(slot), null, true, CanScrapItem);
        }

        /// <summary>
        /// Static eligibility rule, used both as the capture filter and before each salvage. The
        /// slot must hold an item with CanScrap set, and an equipped cursed item is refused while
        /// the irremovable-cursed-items setting is on.
        /// </summary>
        public static bool CanScrapItem(ItemSlot slot)
        {
            var item = slot.Item;
            if (item == null)
            {
                return false;
            }
            if (!item.CanScrap)
            {
                return false;
            }
            if (slot.SlotType == ItemSlotType.Equipment && Engine.IrremovableCursedItems && HolyWater.IsCursedItem(item))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts favorite capture with no filter and the capturer's default arguments.
        /// </summary>
        private void Favorite()
        {
            if (Engine.GUI.Widgets.Contains(capturer))
            {
                Engine.GUI.Remove(capturer, false);
            }

            ((Manager)((GameMode)Conversation.Game).Manager).SetPointer(MousePointer.Favorite);
            capturer.Start((slot) => FavoriteItem(slot));
        }

        /// <summary>
        /// Single exit from every capture mode. It hides and removes the overlay, resets the
        /// pointer, unchecks both toggles and re-enables any slots the capturer disabled.
        /// Unchecking fires the OnCheck handlers with false, but they only call back here while
        /// IsCapturing is true, and it is already false once the capturer is hidden.
        /// </summary>
        public void StopCapture()
        {
            if (IsCapturing)
            {
                capturer.Hide();
                if (Engine.GUI.Widgets.Contains(capturer))
                {
                    Engine.GUI.Remove(capturer, false);
                }
                ((Manager)((GameMode)Conversation.Game).Manager).SetPointer(MousePointer.Default);

                Widget w;
                if (NamedChildren.TryGetValue("chkSalvage", out w))
                {
                    var check = w as CheckMark;
                    if (check != null)
                    {
                        check.Checked = false;
                    }
                }

                if (NamedChildren.TryGetValue("chkFavorite", out w))
                {
                    var check = w as CheckMark;
                    if (check != null)
                    {
                        check.Checked = false;
                    }
                }

                if (capturer.DisabledSlots != null)
                {
                    foreach (var slot in capturer.DisabledSlots)
                    {
                        slot.Enable();
                    }
                }
            }
        }

        /// <summary>
        /// Opening the window expands the quickbar unless the show was cancelled.
        /// </summary>
        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);

            if (!cancel)
            {
                if (itemQuickbar.Collapsed)
                {
                    itemQuickbar.SwitchState();
                }
            }
        }

        /// <summary>
        /// On hide, any capture is ended so the special pointer and checked toggles do not outlast
        /// the window, and the quickbar is collapsed again.
        /// </summary>
        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);

            if (!cancel)
            {
                StopCapture();
                
                if (!itemQuickbar.Collapsed)
                {
                    itemQuickbar.SwitchState();
                }
            }
        }

        /// <summary>
        /// When one item is in both equip0 and equip1, dragging either slot records the other as
        /// its LinkedDragSlot.
        /// </summary>
        private void slot_OnDragOutOfDeadZone(ItemSlot slot)
        {
            if (slot.Name == "equip0" && ((ItemSlot)NamedChildren["equip1"]).Item == slot.Item)
            {
                slot.LinkedDragSlot = (ItemSlot)NamedChildren["equip1"];
            }
            else if (slot.Name == "equip1" && ((ItemSlot)NamedChildren["equip0"]).Item == slot.Item)
            {
                slot.LinkedDragSlot = (ItemSlot)NamedChildren["equip0"];
            }
        }
        
        /// <summary>
        /// Assigns a slot's item to a quickbar shortcut. It returns without action for hidden or
        /// disabled sources, empty sources, hidden shortcuts or a null shortcut. Throwing is reset
        /// when the item name changes, and the shortcut's context menu opens if the player has any
        /// Throw ability.
        /// </summary>
        public void SetItemToQuickbar(ItemSlot src, ItemShortcut dest)
        {
            if (!src.IsVisible() || !src.IsEnabled)
            {
                return;
            }

            if (src.Item == null)
            {
                return;
            }
            if (dest != null && (!dest.IsVisible()))
            {
                return;
            }
            if (dest != null && src != null)
            {
                if (dest.Item == null || src.Item == null || dest.Item.Name != src.Item.Name)
                {
                    dest.Throwing = false;
                }

                DeselectAllSlots();
                dest.Item = src.Item;

                if (dest.Item != null && Engine.Player != null)
                {
                    // Take(1).Count() is 1 when at least one Throw ability is active and 0
                    // otherwise.
                    var firstThrowAbility = Engine.Player.ActiveAbilities.Where(a => a is Throw).Take(1).Count();

                    if (firstThrowAbility > 0)
                    {
                        itemQuickbar.ShowContextMenu(dest);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a finished drag in priority order: a quickbar shortcut under the mouse, then
        /// another item slot, then anywhere outside the window, which drops the item on the floor.
        /// Releasing inside the window away from any slot only refreshes.
        /// </summary>
        private void slot_OnDrop(ItemSlot src)
        {
            var shortcut = GetMouseOverQuickbar();

            if (shortcut != null)
            {
                SetItemToQuickbar(src, shortcut);
                return;
            }

            if (!src.IsVisible() || !src.IsEnabled)
            {
                return;
            }

            var dest = GetMouseOverSlot(false);
            if (dest != null && (!dest.IsVisible() || !dest.IsEnabled))
            {
                return;
            }
            if (dest != null && src != null)
            {
                // Replays the two-click move: src is clicked only if it is not already selected,
                // then dest is clicked. Dropping a slot on itself clicks it a second time.
                DeselectAllSlots();
                if (!src.Selected)
                {
                    src.Click();
                }
                dest.Click();
                if (src == dest)
                {
                    dest.Click();
                }
            }
            else
            {
                // Outside the window's screen area, DropItem(true) takes the selected slot's item,
                // which is placed at the player's position, added to the level and run through
                // Item.DropItem.
                var area = GetScreenArea();
                if (!area.Contains(GuiManager.Mouse.X, GuiManager.Mouse.Y))
                {
                    DeselectAllSlots();
                    if (!src.Selected)
                    {
                        src.Click();
                    }
                    var item = DropItem(true);
                    if (item != null)
                    {
                        item.SetPosition(Engine.Player.Mobile.Position);
                        Spawner.AddEntityToLevel(item, Engine.Player.Mobile.World);

                        Item.DropItem(item, true);
                    }
                }
            }

            UpdateItems();
        }

        /// <summary>
        /// Right-click equips or uses the item. nativeEvent is false, so all selections are cleared
        /// afterwards.
        /// </summary>
        private void slot_OnMouseUp(Widget source, int x, int y, MouseButton button)
        {
            if (button == MouseButton.Right)
            {
                EquipOrUse(source, false);
            }
        }

        /// <summary>
        /// When the run counts toward global stats, the tooltip lists this game's, the best and the
        /// all-time yarn totals; otherwise it shows only the title text.
        /// </summary>
        private void currencyLabel_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            if (Engine.Settings.CountsTowardsGlobalStats)
            {
                currencyLabel.ToolTip.Title = "Balls of yarn (currency)";
                currencyLabel.ToolTip.Text = "This game: " + Engine.Player.Currency.ToStringInvariant(true);
                currencyLabel.ToolTip.Text += Environment.NewLine + "Highest: " + Engine.BestInGameStats.YarnBalls.ToStringInvariant(true);
                currencyLabel.ToolTip.Text += Environment.NewLine + "All time: " + Engine.TotalsStats.YarnBalls.ToStringInvariant(true);
            }
            else
            {
                currencyLabel.ToolTip.Text = "Balls of yarn (currency)";
            }
        }

        /// <summary>
        /// Same layout as the currency tooltip, plus the count at which the next cratefish reward
        /// arrives, which the plain version also shows.
        /// </summary>
        private void cratefishLabel_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            if (Engine.Settings.CountsTowardsGlobalStats)
            {
                cratefishLabel.ToolTip.Title = "Cratefish liberated";
                cratefishLabel.ToolTip.Text = "This game: " + Engine.Player.Cratefish.ToStringInvariant(true);
                cratefishLabel.ToolTip.Text += Environment.NewLine + "Next reward at: " + Engine.Player.NextCratefishRewardCount.ToStringInvariant(true);
                cratefishLabel.ToolTip.Text += Environment.NewLine + "Highest: " + Engine.BestInGameStats.Cratefish.ToStringInvariant(true);
                cratefishLabel.ToolTip.Text += Environment.NewLine + "All time: " + Engine.TotalsStats.Cratefish.ToStringInvariant(true);
            }
            else
            {
                cratefishLabel.ToolTip.Text = "Cratefish liberated (next reward at " + Engine.Player.NextCratefishRewardCount.ToStringInvariant(true) + ")";
            }
        }

        /// <summary>
        /// Accepts the current forms. It snapshots them for CheckSoulFatigue, clears formsChanged,
        /// and stores their names under the current mobile's FormName in CachedFormEquips, keeping
        /// empty slots as null so positions are preserved.
        /// </summary>
        public void Commit()
        {
            if (target == null)
            {
                return;
            }

            committedForms = target.EquippedForms.ToArray();
            formsChanged = false;

            var forms = target.EquippedForms.Select(f => f == null ? null : f.FormName).ToList();
            target.CachedFormEquips[target.Mobile.FormName] = forms;
        }

        private void EquipOrUse(Widget source, bool nativeEvent)
        {
            var slot = (ItemSlot) source;

            var item = slot.Item;
            if (item == null)
            {
                return;
            }

            EquipOrUse(item, nativeEvent, true, slot);
        }

        /// <summary>
        /// Consumables are used wherever they sit, non-consumables in an equipment slot are
        /// unequipped, and anything else is equipped. Only a failed Equip returns false. A
        /// double-click (nativeEvent true) keeps the selection, while every other path clears it.
        /// </summary>
        private bool EquipOrUse(IItem item, bool nativeEvent, bool fromInventory, ItemSlot slot = null)
        {
            var succeeded = true;

            if (item.ItemType == ItemType.Consumable)
            {
                // Use reports whether a modal widget has focus afterwards; in that case the slot
                // is deselected.
                if (Use(item, fromInventory) && (slot != null))
                {
                    slot.Deselect();
                }
            }
            else if ((slot != null) && (slot.SlotType == ItemSlotType.Equipment))
            {
                Unequip(slot);
            }
            else
            {
                succeeded = Equip(item, fromInventory);
            }

            if (!nativeEvent)
            {
                DeselectAllSlots();
            }

            return succeeded;
        }

        /// <summary>
        /// Deselects every selected item slot, then re-syncs the slots.
        /// </summary>
        public void DeselectAllSlots()
        {
            foreach (var w in children.Where(w => (w is ItemSlot) && (((ItemSlot) w).Selected)).Select(w => (ItemSlot) w))
            {
                w.Deselect();
            }

            UpdateItems();
        }

        private void Unequip(Widget source)
        {
            var item = ((ItemSlot) source).Item;
            Unequip(item);
        }

        /// <summary>
        /// Moves an equipped item into the inventory if Equipment.CanUnequip allows it given the
        /// free inventory slots; otherwise any error is logged with a sound. The active abilities
        /// are copied first so EquipmentChanged can compare the before and after lists.
        /// </summary>
        private bool Unequip(IItem item)
        {
            if (item == null)
            {
                return false;
            }

            string error;
            if (!target.Equipment.CanUnequip(item, target.Inventory.FreeSlots, out error))
            {
                if (error != null)
                {
                    GameLog.Write(error);
                    Resources.GetSound("sound_nope").Play();
                }
                UpdateItems();
                return false;
            }

            var prevAbilities = target.ActiveAbilities.ToList();

            target.Equipment.Unequip(item);
            target.Inventory.Add(item);

            PlaySound(item);

            target.EquipmentChanged(prevAbilities);
            target.Mobile.Moved();

            UpdateItems();

            return true;
        }

        private bool Equip(IItem item, bool fromInventory, bool playSound = true)
        {
            // An item taken from the inventory frees its own slot, so one extra free slot is
            // counted. With 0 free slots, for example, CanEquip is asked about 1.
            var available = fromInventory ? 1 : 0;
            if (!target.Equipment.CanEquip(item, target.Inventory.FreeSlots + available))
            {
                // A failed CanEquip stops only inventory items. Items from elsewhere go on to
                // Equip, and displaced items that do not fit are dropped at the player's feet.
                if (fromInventory)
                {
                    return false;
                }
            }
            var prevAbilities = target.ActiveAbilities.ToList();

            List<IItem> unequippedItems;
            string error;

            if (!target.Equipment.Equip(item, out unequippedItems, out error))
            {
                if (error != null)
                {
                    GameLog.Write(error);
                    Resources.GetSound("sound_nope").Play();
                }
                UpdateItems();
                return false;
            }

            if (fromInventory)
            {
                target.Inventory.Remove(item);
            }

            // Each displaced item goes into the inventory if it fits. If not, a floor-origin equip
            // drops it into the level, while an inventory-origin equip treats this as an error: it
            // throws under debug or an attached debugger and is logged otherwise.
            foreach (var i in unequippedItems)
            {
                if (target.Inventory.Add(i))
                {
                    continue;
                }

                if (!fromInventory)
                {
                    i.SetPosition(Engine.Player.Mobile.Position);
                    Spawner.AddEntityToLevel(i, Engine.Player.Mobile.World);

                    Item.DropItem(i, true);
                }
                else
                {
                    var error2 = "Tried to equip item from inventory but there was no room for unequipped items";
                    if (Engine.Debug || Debugger.IsAttached)
                    {
                        throw new Exception(error2);
                    }
                    Log.WriteLine(LogType.Error, "Tried to equip item from inventory but there was no room for unequipped items");
                }
            }

            // The sound played is the first DropSound among the displaced items, then the newly
            // equipped item.
            var playItems = from i in unequippedItems select i;
            playItems = playItems.Concat(new[] { item });

            if (playSound)
            {
                PlaySound(playItems);
            }

            target.EquipmentChanged(prevAbilities);
            target.Mobile.Moved();

            UpdateItems();

            return true;
        }

        /// <summary>
        /// Passes a callback to the item's OnUse, which reports back through UsedItem whether the
        /// item was spent and whether a turn was taken. If item, target or its mobile is null, only
        /// an error line is logged.
        /// </summary>
        private bool Use(IItem item, bool fromInventory)
        {
            if (item != null && target != null && target.Mobile != null)
            {
                item.OnUse(target.Mobile, (i, spent, takeTurn) => UsedItem(i, spent, takeTurn, fromInventory));
            }
            else
            {
                try
                {
                    Log.WriteLine(LogType.Error, string.Format("Tried to use item and something was null! item={0}, target={1}, target.Mobile={2}",
                        item != null ? item.ToStringInvariant() : "null", target != null ? target.ToStringInvariant() : "null", target != null && target.Mobile != null ? target.Mobile.ToStringInvariant() : "null"));
                }
                catch (Exception ex)
                {
                    Log.WriteLine(LogType.Error, "Something went wrong using an item");
                    Log.WriteException(LogType.Error, ex);
                }
            }
            
            // The result is whether a modal widget now has focus.
            return GuiManager.FocussedWidget != null && GuiManager.FocussedWidget.Modal;
        }

        /// <summary>
        /// A spent item from the inventory is removed from both collections before despawning;
        /// otherwise it is only despawned. A use that takes a turn calls Moved on the mobile.
        /// </summary>
        private void UsedItem(IItem item, bool spent, bool takeTurn, bool fromInventory)
        {
            if (spent)
            {
                if (fromInventory)
                {
                    target.Inventory.Remove(item);
                    target.Equipment.Remove(item);
                    item.Despawn();

                    UpdateItems();
                }
                else
                {
                    item.Despawn();
                    UpdateItems();
                }
            }
            if (takeTurn)
            {
                target.Mobile.Moved();
            }
        }

        /// <summary>
        /// Plays only the first DropSound found among the items, so a swap of two items makes one
        /// sound; null items are skipped.
        /// </summary>
        private void PlaySound(IEnumerable<IItem> items)
        {
            Galsavel.Framework.Xna.Audio.Sound sound = null;

            foreach (var item in items)
            {
                if ((item != null) && (item.DropSound != null))
                {
                    sound = item.DropSound;
                    break;
                }
            }

            if (sound != null)
            {
                sound.Play();
            }
        }

        /// <summary>
        /// Entry point for a fixed list of items, such as the two sides of a swap; a null array
        /// plays nothing.
        /// </summary>
        private void PlaySound(params IItem[] items)
        {
            if (items != null)
            {
                PlaySound((IEnumerable<IItem>)items);
            }
        }

        /// <summary>
        /// Clears every slot's selection when the window is hidden.
        /// </summary>
        private void EquipWindow_OnHide(Widget source, ref bool cancel)
        {
            foreach (var w in Children)
            {
                var slot = w as ItemSlot;
                if (slot != null)
                {
                    slot.Deselect();
                }
            }
        }

        /// <summary>
        /// The placeholder is drawn in half-opacity white and real form names in full white.
        /// </summary>
        private void SetFormComboText(ComboBox widget, string text)
        {
            if (text == emptyFormComboText)
            {
                widget.FontColor = Color.White * .5f;
            }
            else
            {
                widget.FontColor = Color.White;
            }
            widget.Text = text;
        }

        private string GetFormNameFromWidget(ComboBox widget)
        {
            return GetFormName(widget.Text);
        }

        /// <summary>
        /// Mastered forms are shown with the master glyph as the first character; this removes that
        /// one character to get the form's display name.
        /// </summary>
        private string GetFormName(string name)
        {
            if (name.StartsWith(((char) SpecialGlyphs.Master).ToStringInvariant()))
            {
                return name.Substring(1);
            }
            return name;
        }

        /// <summary>
        /// A blank value that replaces "(none)" is ignored. Choosing "(none)" shows the
        /// placeholder. Anything else gets the master glyph prefixed when the looked-up form is
        /// mastered. The form slot is then set from the displayed text with the glyph stripped, and
        /// the placeholder clears the slot.
        /// </summary>
        private void comboBox_OnValueChanged(ComboBox widget, string oldValue, string newValue)
        {
            if (oldValue == noneString && string.IsNullOrWhiteSpace(newValue))
            {
                return;
            }
            if (newValue == noneString)
            {
                SetFormComboText(widget, emptyFormComboText);
            }
            else
            {
                // Set the combo box text
                var form = target.GetFormByDisplayName(newValue);
                var mastered = (form != null) && (form.Mastered);
                SetFormComboText(widget, (mastered ? ((char) SpecialGlyphs.Master).ToStringInvariant() : "") + newValue);
            }

            // The combo's position in forms is the equipped-form slot it controls.
            var key = forms.ToList().IndexOf(widget);

            // Update the forms list
            if (GetFormNameFromWidget(widget) != emptyFormComboText)
            {
                target.SetEquippedForm(key, target.GetFormByDisplayName(GetFormNameFromWidget(widget)));
            }
            else
            {
                target.SetEquippedForm(key, null);
            }
        }

        /// <summary>
        /// Adds one SoulFatigue stack when any equipped form is missing from the committed set, and
        /// removes a stack once they all match again. Only newly added forms count: with {A, B}
        /// committed, equipping {A, C} adds fatigue, while {A} or {A, B} does not. formsChanged
        /// keeps this to one add and one removal per change.
        /// </summary>
        public void CheckSoulFatigue()
        {
            if (committedForms != null)
            {
                var any = false;

                // This local hides the field of the same name for the rest of the block.
                var committedForms = new HashSet<Form>(this.committedForms.Where(f => f != null));
                var equippedForms = new HashSet<Form>(target.EquippedForms.Where(f => f != null));

                foreach (var form in equippedForms)
                {
                    if (!committedForms.Contains(form))
                    {
                        any = true;
                        break;
                    }
                }

                if (any)
                {
                    if (!formsChanged)
                    {
                        formsChanged = true;
                        target.Mobile.Buffs.Add(new SoulFatigue());
                    }
                }
                else
                {
                    if (formsChanged)
                    {
                        formsChanged = false;
                        var buff = target.Mobile.Buffs.GetBuff(SoulFatigue.BuffName) as SoulFatigue;
                        if (buff != null)
                        {
                            buff.RemoveStacks(1);
                        }
                    }
                }
            }

            // Once the soul fatigue tutorial message has been seen since it was last modified, and
            // the window is visible, the tutorial reminder flag is set.
            var stats = Tutorial.GetMessage<SoulFatigueMessage>();
            if (stats != null && stats.LastSeen >= stats.Modified && Visible)
            {
                Tutorial.SoulFatigueReminder = true;
            }
        }

        /// <summary>
        /// Lists only forms that are not already equipped, so a form cannot fill two slots,
        /// followed by "(none)". Opening a dropdown also clears the equip-form tutorial reminder.
        /// </summary>
        private void comboBox_OnShowItems(ComboBox widget, ref bool cancel)
        {
            widget.ClearItems();
            // Tutorial
            Tutorial.GetMessage<EquipFormMessage>().SetReminder(false);

            foreach (var form in target.Forms.Where(f => !target.EquippedForms.Contains(f)))
            {
                widget.AddItems((form.Mastered ? ((char) SpecialGlyphs.Master).ToStringInvariant() : "") + form.DisplayName);
            }
            widget.AddItems(noneString);
        }

        /// <summary>
        /// For an Imp, slot 0 is locked, slot 1 is editable and slot 3 is shown. Every other mobile
        /// has slots 0 and 1 locked and slot 3 hidden. Each equipped form's text is then rewritten,
        /// so forms must have at least as many boxes as EquippedForms has entries.
        /// </summary>
        protected void UpdateForms()
        {
            // Check if mobile changed, update the forms accordingly
            if (target.Mobile == null)
            {
                return;
            }
            mobile = target.Mobile;
            if (mobile is Imp)
            {
                forms[0].Disable();
                forms[1].Enable();
                forms[3].Show();
            }
            else
            {
                forms[0].Disable();
                forms[1].Disable();
                forms[3].Hide();
            }

            // Iterate over the forms and update
            for (var i = 0; i < target.EquippedForms.Count; i++)
            {
                string text;
                if (target.EquippedForms[i] != null) 
                {
                    text = (target.EquippedForms[i].Mastered ? ((char) SpecialGlyphs.Master).ToStringInvariant() : "") + target.EquippedForms[i].DisplayName;
                } 
                else 
                {
                    text = emptyFormComboText;
                }
                SetFormComboText(forms[i], text);
            }
        }

        /// <summary>
        /// Copies inventory[i] into "slot" + i and equipment[i] into "equip" + i, so the inventory
        /// may never be longer than the slots built in the constructor. It then right-aligns the
        /// yarn counter to the right edge of the visible grid and puts the cratefish counter 8
        /// pixels to its left.
        /// </summary>
        public void UpdateItems()
        {
            if (target == null || target.Inventory == null || target.Equipment == null)
            {
                return;
            }

            for (int i = 0; i < target.Inventory.Length; i++)
            {
                ((ItemSlot)NamedChildren["slot" + i]).Item = target.Inventory[i];
            }

            for (int i = 0; i < target.Equipment.Length; i++)
            {
                ((ItemSlot)NamedChildren["equip" + i]).Item = target.Equipment[i];
            }

            var favoriteStart = (from slot in Children
                where slot != null && slot.Name.StartsWith("slot") && slot.Visible
                orderby slot.Right descending
                select slot.Right).FirstOrDefault();

            currencyLabel.Text = ((char) SpecialGlyphs.YarnBalls) + Engine.Player.Currency.ToStringInvariant(true);
            currencyLabel.SetX(favoriteStart - currencyLabel.Width);
            cratefishLabel.Text = ((char)SpecialGlyphs.Cratefish) + Engine.Player.Cratefish.ToStringInvariant(true);
            cratefishLabel.SetX(currencyLabel.X - 8 - cratefishLabel.Width);
        }

        /// <summary>
        /// Forms are refreshed only when the mobile has changed. Items are synced before and after
        /// the base update so that slot changes made during widget updates show at once, and then
        /// the keybinds and soul fatigue are checked.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (target.Mobile != mobile)
            {
                UpdateForms();
            }

            UpdateItems();
            var t = base.Update(currentTime);
            UpdateItems();
            UpdateKeybinds();

            CheckSoulFatigue();

            return t;
        }

        /// <summary>
        /// Searches only visible, enabled slots, and equipment only when asked. A non-consumable
        /// must match the item by reference and stops the search at the first hit. Consumables add
        /// up the charges of every stack that CanStackWith accepts; for example, stacks of 3 and 2
        /// give a count of 5.
        /// </summary>
        public bool ItemInInventory(IItem item, bool consumable, out int count, bool includeEquipment = false)
        {
            count = 0;
            if (item == null)
            {
                return false;
            }

            var found = false;
            foreach (var w in Children)
            {
                var slot = w as ItemSlot;
                if ((slot != null) && (slot.Visible) && (slot.IsEnabled))
                {
                    if (includeEquipment || slot.SlotType == ItemSlotType.Inventory)
                    {
                        if (slot.Item != null)
                        {
                            if (!consumable)
                            {
                                if (slot.Item == item)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            else
                            {
                                var c = slot.Item as Consumable;
                                if (c != null && c.CanStackWith(item))
                                {
                                    found = true;
                                    count += c.Charges;
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// First quickbar shortcut whose screen area contains the mouse, or null.
        /// </summary>
        private ItemShortcut GetMouseOverQuickbar()
        {
            return (from c in itemQuickbar.Children
                    where c is ItemShortcut && c != null && c.GetScreenArea().Contains(new Point(GuiManager.Mouse.X, GuiManager.Mouse.Y))
                    select (ItemShortcut)c).FirstOrDefault();
        }

        /// <summary>
        /// First item slot under the mouse; with hasItemOnly set, empty slots are ignored.
        /// </summary>
        private ItemSlot GetMouseOverSlot(bool hasItemOnly)
        {
            return (from c in Children 
                    where c is ItemSlot && c != null && (!hasItemOnly || ((ItemSlot)c).Item != null) && (c.GetScreenArea().Contains(new Point(GuiManager.Mouse.X, GuiManager.Mouse.Y))) 
                    select (ItemSlot)c).FirstOrDefault();
        }

        public IItem GetItemFromShortcut(IItem item, bool consumable, bool includeEquipment = false)
        {
            var slot = GetSlotFromShortcut(item, consumable, includeEquipment);

            if (slot != null)
            {
                return slot.Item;
            }
            return null;
        }

        /// <summary>
        /// Same filters as ItemInInventory, but returns the first matching slot in child order
        /// instead of counting.
        /// </summary>
        public ItemSlot GetSlotFromShortcut(IItem item, bool consumable, bool includeEquipment = false)
        {
            foreach (var w in Children)
            {
                var slot = w as ItemSlot;
                if ((slot != null) && (slot.Visible) && (slot.IsEnabled))
                {
                    if (includeEquipment || slot.SlotType == ItemSlotType.Inventory)
                    {
                        if (slot.Item != null)
                        {
                            if (!consumable)
                            {
                                if (slot.Item == item)
                                {
                                    return slot;
                                }
                            }
                            else
                            {
                                var c = slot.Item as Consumable;
                                if (c != null && c.CanStackWith(item))
                                {
                                    return slot;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Quickbar activation searches inventory slots only, then behaves like a right-click on
        /// the match.
        /// </summary>
        public void UseEquipFromQuickbar(IItem item, bool consumable)
        {
            if (item == null)
            {
                return;
            }

            ItemSlot slot = GetSlotFromShortcut(item, consumable);

            if (slot != null && slot.Item != null)
            {
                EquipOrUse(slot, false);
            }
        }

        /// <summary>
        /// Floor items go through EquipOrUse with fromInventory false, so Equip drops displaced
        /// items that do not fit, and a spent consumable is only despawned. Refused during a drag.
        /// </summary>
        public bool UseEquipFromFloor(IItem item)
        {
            if (GuiManager.DragWidget != null)
            {
                return false;
            }

            if (item != null)
            {
                return EquipOrUse(item, false, false);
            }

            return false;
        }

        public void UseEquip()
        {
            if (GuiManager.DragWidget != null)
            {
                return;
            }

            ItemSlot slot = GetMouseOverSlot(true);

            if (slot != null)
            {
                EquipOrUse(slot, false);
            }
        }

        public IItem DropItem(bool selectedItem)
        {
            return DropItem(selectedItem, false);
        }

        /// <summary>
        /// selectedItem picks the first selected slot holding an item; otherwise the slot under the
        /// mouse is used, refused during a drag. Equipped items must pass CanUnequip, which is
        /// given -1 as the free-slot count, before they are taken off. With dropOne set, a
        /// multi-charge stack loses one charge and a one-charge clone is returned while the stack
        /// stays.
        /// </summary>
        public IItem DropItem(bool selectedItem, bool dropOne)
        {
            ItemSlot slot;
            if (selectedItem)
            {
                slot = (from c in Children
                        where c is ItemSlot && c != null && ((ItemSlot)c).Selected && ((ItemSlot)c).Item != null
                        select (ItemSlot)c).FirstOrDefault();
            }
            else
            {
                slot = GetMouseOverSlot(true);
                if (GuiManager.DragWidget != null)
                {
                    return null;
                }
            }

            if (slot != null)
            {
                var collection = (slot.SlotType == ItemSlotType.Inventory) ? (ItemCollection)target.Inventory : target.Equipment;

                slot.Deselect();

                var item = slot.Item;
                if (collection == target.Equipment)
                {
                    string err;
                    if (!target.Equipment.CanUnequip(item, -1, out err))
                    {
                        if (err != null)
                        {
                            GameLog.Write(err);
                            Resources.GetSound("sound_nope").Play();
                        }
                        return null;
                    }

                    var prevAbilities = target.ActiveAbilities.ToList();
                    target.Equipment.Unequip(item);
                    target.EquipmentChanged(prevAbilities);
                }
                else
                {
                    var consumable = item as Consumable;
                    if (dropOne && consumable != null && consumable.IsStack && consumable.Charges > 1)
                    {
                        consumable.Charges--;

                        if (consumable.Random != null)
                        {
                            consumable.Random.Next(); // Increment the random state to randomize sprite
                        }

                        var newConsumable = (Consumable)slot.Item.Clone(false, true);
                        newConsumable.Charges = 1;

                        UpdateItems();

                        return newConsumable;
                    }

                    collection.Remove(item);
                }

                UpdateItems();
                return item;
            }
            UpdateItems();
            return null;
        }

        /// <summary>
        /// Called when a slot becomes selected. It pairs that slot with the first other selected
        /// slot and resolves the move in one of three ways: between inventory and equipment,
        /// between two equipment slots, or a plain swap between two inventory slots. Both slots end
        /// up deselected.
        /// </summary>
        public void SlotSelected(ItemSlot slot)
        {
            if (target == null || target.Inventory == null || target.Equipment == null)
            {
                return;
            }

            var arr = ((slot.SlotType == ItemSlotType.Inventory) ? (ItemCollection)target.Inventory : target.Equipment);
            var fromIndex = slot.SlotIndex;
            foreach (var w in Children)
            {
                var s = w as ItemSlot;
                if ((s != null) && (s != slot) && (s.Selected))
                {
                    var intArr = ((s.SlotType == ItemSlotType.Inventory) ? (ItemCollection)target.Inventory : target.Equipment);
                    var toIndex = s.SlotIndex;

                    var allowed = true;
                    var moved = false;
                    string err = null;

                    if (intArr != arr)
                    {
                        var prevAbilities = target.ActiveAbilities.ToList();

                        // Works out which index is in the inventory and which in equipment,
                        // whichever of the two was clicked first.
                        var inventoryIndex = (intArr == target.Inventory) ? toIndex : fromIndex;
                        var equipIndex = (intArr == target.Inventory) ? fromIndex : toIndex;
                        var eqItem = target.Inventory[inventoryIndex];

                        // An empty inventory slot receives the equipped item in that exact
                        // position, if the item may be removed.
                        if (eqItem == null)
                        {
                            allowed = target.Equipment.CanUnequip(target.Equipment[equipIndex], target.Inventory.FreeSlots, out err);
                            if (allowed)
                            {
                                var oldItem = target.Equipment[equipIndex];
                                if (oldItem != null)
                                {
                                    target.Equipment.Unequip(oldItem);
                                }
                                target.Inventory[inventoryIndex] = oldItem;
                            }
                        }
                        else
                        {
                            // The +1 counts the inventory slot that the incoming item vacates.
                            // Items pushed out by EquipToSlot go to the inventory's free slots.
                            var inventoryOverflow = target.Inventory.FreeSlots + 1;
                            allowed = target.Equipment.CanEquip(eqItem, inventoryOverflow, equipIndex) && target.Equipment.CanUnequip(target.Equipment[equipIndex], inventoryOverflow, out err);
                            if (allowed)
                            {
                                var oldItem = target.Equipment[equipIndex];
                                if (oldItem != null)
                                {
                                    target.Equipment.Unequip(oldItem);
                                }
                                target.Inventory[inventoryIndex] = oldItem;

                                var unequippedItems = target.Equipment.EquipToSlot(eqItem, equipIndex);
                                foreach (var i in unequippedItems)
                                {
                                    target.Inventory.Add(i);
                                }
                            }
                        }

                        if (allowed)
                        {
                            PlaySound(arr[fromIndex], intArr[toIndex]);
                            target.EquipmentChanged(prevAbilities);

                            // Either was something, counts as an equip change
                            if (arr[fromIndex] != null || intArr[toIndex] != null)
                            {
                                target.Mobile.Moved();
                            }
                        }

                        // The move is already done, so the generic swap below is skipped.
                        moved = true;
                    }
                    else if (intArr == target.Equipment)
                    {
                        // A permitted switch is done by the generic swap below; otherwise an
                        // either-hand item may be allowed by first unequipping whatever blocks it.
                        allowed = target.Equipment.CanSwitch(fromIndex, toIndex);
                        if (allowed)
                        {
                            PlaySound(arr[fromIndex], intArr[toIndex]);
                            moved = false;
                        }
                        else
                        {
                            var eq = target.Equipment;
                            if (eq[fromIndex] != null && eq[toIndex] != null)
                            {
                                // An either-hand item moved onto an occupied main-hand or off-hand
                                // slot first unequips that slot's item into the inventory. If that
                                // succeeds, the code carries on to the swap below.
                                if (eq[fromIndex].EquipmentSlot == EquipmentSlot.EitherHand && (eq.GetSlotType(toIndex) == EquipmentSlot.MainHand || eq.GetSlotType(toIndex) == EquipmentSlot.OffHand))
                                {
                                    allowed = Unequip(eq[toIndex]);
                                }
                                else if (eq[toIndex].EquipmentSlot == EquipmentSlot.EitherHand && (eq.GetSlotType(fromIndex) == EquipmentSlot.MainHand || eq.GetSlotType(fromIndex) == EquipmentSlot.OffHand))
                                {
                                    // The reverse case; when Unequip fails, allowed stays false
                                    // and err is null, so the slots are refreshed without a
                                    // message.
                                    if (Unequip(eq[fromIndex]))
                                    {
                                        allowed = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        allowed = true;
                    }

                    slot.Deselect();
                    s.Deselect();

                    if (!allowed)
                    {
                        if (err != null)
                        {
                            GameLog.Write(err);
                            Resources.GetSound("sound_nope").Play();
                        }

                        UpdateItems();
                        return;
                    }

                    // Generic exchange of the two entries, used for inventory-to-inventory moves
                    // and permitted equipment switches.
                    if (!moved)
                    {
                        // Trading
                        var swapItem = arr[fromIndex];
                        arr[fromIndex] = intArr[toIndex];
                        intArr[toIndex] = swapItem;
                        var sound = Resources.GetSound("sound_ui_drop");
                        if (sound != null)
                        {
                            sound.Play();
                        }
                    }
                    break;
                }
            }
            UpdateItems();
        }

        #region Properties
        /// <summary>
        /// This is the width of the window when the extra stats are collapsed.
        /// However, this is also the starting width of the window; never
        /// change it!
        /// </summary>
        public int CollapsedWidth
        {
            get
            {
                return collapsedWidth;
            }
        }

        /// <summary>
        /// This is the width of the window's client. It's normally the width
        /// of the window, but like the window's width variables, it never
        /// changes. It's automatically calculated when the window is loaded
        /// (It's the normal width of the window).
        /// </summary>
        public int CollapsedClientWidth
        {
            get
            {
                return collapsedClientWidth;
            }
        }

        /// <summary>
        /// This is the width of the window when the extra stats are shown.
        /// </summary>
        public int FullWidth
        {
            get
            {
                return fullWidth;
            }
        }
        
        /// <summary>
        /// Returns true if the extra stats are hidden.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return this.Width == collapsedWidth;
            }
            set
            {
                // Clicks the button only when the state differs, so the width and the saved option
                // are changed by collapseButton_OnClick.
                if (IsCollapsed != value)
                {
                    collapseButton.Click(false);
                }
            }
        }

        /// <summary>
        /// Returns true if the item capturer is currently active.
        /// </summary>
        public bool IsCapturing
        {
            get { return capturer != null && capturer.Visible && Engine.GUI.Widgets.Contains(capturer); }
        }
        #endregion

        /// <summary>
        /// A double-click passes nativeEvent true, so the selection is kept.
        /// </summary>
        private void inventorySlot_OnActivate(Widget w)
        {
            EquipOrUse(w, true);
        }

        private void equipSlot_OnActivate(Widget w)
        {
            EquipOrUse(w, true);
        }

        private static bool IsItemSlot(Widget w)
        {
            return w is ItemSlot;
        }

        private static ItemSlot AsItemSlot(Widget w)
        {
            return (ItemSlot)w;
        }

        /// <summary>
        /// FacingRight selects collapsedWidth and otherwise fullWidth. The same flag is stored in
        /// the hidden "Equip stats collapsed" option when it exists as a bool option.
        /// </summary>
        private void collapseButton_OnClick(Widget w)
        {
            if (collapseButton.FacingRight)
            {
                base.SetWidth(collapsedWidth);
            }
            else
            {
                base.SetWidth(fullWidth);
            }
            if (Options.Menu.HiddenOptions.ContainsKey("Equip stats collapsed"))
            {
                var opt = Options.Menu.HiddenOptions["Equip stats collapsed"] as GameOption<bool>;
                if (opt != null)
                {
                    opt.Value = collapseButton.FacingRight;
                }
            }
        }

        /// <summary>
        /// Checking the box starts favorite capture; unchecking it ends any active capture.
        /// </summary>
        private void chkFavorite_OnCheck(Widget src, bool val)
        {
            if (val)
            {
                Favorite();
            }
            else
            {
                if (IsCapturing)
                {
                    StopCapture();
                }
            }
        }
    }
}
