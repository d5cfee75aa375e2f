/*
 * Runs the merchant screen, where the player buys from the merchant's wares, buys back earlier
 * sales, buys upgrades, sells carried items, and pays to identify or uncurse equipment. Open must
 * run first: it stores the merchant and copies the player's available upgrades, and the
 * merchant-backed properties and Update read both. Every transaction moves items or money and then
 * rebuilds the affected lists through AddItemsToContainer. UpdateCurrency then enables or disables
 * each slot and bulk button against the new balance. Three parallel lists (tabs, containers,
 * infoBars) hold one entry per category, and currentTab picks which container Scroll moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Items;
using MidBoss.Entities;
using MidBoss.Items.Equipment;
using MidBoss.PC;
using MidBoss.Steam;
using MidBoss.Items.Upgrades;
using Galsavel.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.GUI
{
    public class ShopMenu : MidBossWindow
    {
        /// <summary>
        /// Passed as the price scalar for both the sell list and the buy-back list, so an item is
        /// bought back through the same ScaleCost scalar it was sold at.
        /// </summary>
        public const double SellPriceScalar = 0.35;
        const float disabledOpacity = 0.67f;

        #region Fields
        /// <summary>
        /// The shop's own copy of the player's available upgrades, rebuilt on every Open;
        /// BuyUpgrade removes from this copy and unlocks the upgrade on the player.
        /// </summary>
        Inventory upgrades;
        /// <summary>
        /// Set only by Open; BuyInventory and BuybackInventory read through it, so nothing that
        /// uses them may run before Open.
        /// </summary>
        Merchant merchant;
        /// <summary>
        /// Index 0 is Buy, 1 is Sell and 2 is Services, fixed by the order of the AddCategory
        /// calls; containers and infoBars use the same indices.
        /// </summary>
        readonly List<TabControl> tabs;
        readonly List<FrameWidget> containers;
        readonly List<Widget> infoBars;
        readonly ScrollButton scrollUp;
        readonly ScrollButton scrollDown;
        readonly Padding padding;
        /// <summary>
        /// The category SelectCategory last showed; Scroll moves only this container.
        /// </summary>
        int currentTab;
        readonly Label buybackLabel;
        readonly Widget buybackContainer;
        readonly Label upgradesLabel;
        readonly Widget upgradesContainer;
        readonly Label merchLabel;
        readonly Widget merchContainer;
        readonly Label identifyLabel;
        readonly Widget identifyContainer;
        readonly Label uncurseLabel;
        readonly Widget uncurseContainer;
        readonly Label identifyAllLabel;
        readonly ButtonWidget identifyAllButton;
        readonly Label uncurseAllLabel;
        readonly ButtonWidget uncurseAllButton;
        readonly Label sellAllLabel;
        readonly List<ButtonWidget> sellAllButtons;
        readonly Label currencyLabel;
        #endregion
        #region Event
        /// <summary>
        /// When something subscribes, the Close button raises this instead of hiding the window, so
        /// the subscriber must hide it.
        /// </summary>
        public event Action OnClosedByPlayer;
        #endregion
        #region Constructor
        /// <summary>
        /// The merchant's window: tabs to buy (buy back, upgrades, wares), sell, and pay for services
        /// (identify, remove curses), each a scrolling list of items over a bar of its bulk actions,
        /// with the player's money and a close button at the bottom.
        /// </summary>
        public ShopMenu(Microsoft.Xna.Framework.Content.ContentManager content, Galsavel.Framework.Xna.Fonts.Font font)
            : base(Engine.Colors.MiscMenuBackground, 0, 0, 560, 440)
        {
            Font = font;
            FontSize = font.DefaultSize;
            padding = new Padding(8);
            tabs = new List<TabControl>();
            containers = new List<FrameWidget>();
            infoBars = new List<Widget>();
            sellAllButtons = new List<ButtonWidget>();

            // The arrow texture's width reserves a column right of the lists for the scroll
            // buttons, and its height places the down button.
            var arrow = content.LoadTexture("widgets/scrollbutton");
            int lineHeight = font.GetLineSize() + 6;
            int barHeight = lineHeight + 4;

            // These calls add parallel entries to tabs, containers and infoBars; their order fixes
            // the indices used everywhere else.
            AddCategory("Buy");
            AddCategory("Sell");
            AddCategory("Services");

            // Splits the width left after the outer padding and the gaps between tabs; for
            // example, if padding.X is 16 with 8-wide gaps, (560 - 16 - 2 * 8) / 3 = 176.
            int tabWidth = (Width - padding.X - (tabs.Count - 1) * padding.Left) / tabs.Count;
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].SetSize(tabWidth, tabs[i].Height);
                // Each tab starts one tab width plus a gap after the previous one, so with the
                // numbers above the tabs sit at 8, 192 and 376.
                tabs[i].SetPosition(padding.Left + i * (tabWidth + padding.Left), padding.Top);
                tabs[i].OnClick += tab_OnClick;

                // Leave room on the right for the scroll buttons and below for the info bar and the bottom row.
                containers[i].SetSize(Width - padding.X - arrow.Width - padding.Left,
                    Height - tabs[i].Bottom - padding.Bottom - barHeight * 2 - padding.Y);
                // The info bar sits one padding below its list and matches its width; AddCategory
                // created it with zero size.
                infoBars[i].SetPosition(padding.Left, containers[i].Bottom + padding.Top);
                infoBars[i].SetSize(containers[i].Width, barHeight);

                AddChild(tabs[i]);
                AddChild(containers[i]);
                AddChild(infoBars[i]);
            }

            // Every container gets the same size and position, so one pair of scroll buttons
            // placed against the first serves all tabs.
            var first = containers[0];
            scrollUp = new ScrollButton(arrow, first.Right + padding.Left, first.Y, ScrollButtonFacing.Up);
            scrollDown = new ScrollButton(arrow, scrollUp.X, first.Bottom - arrow.Height, ScrollButtonFacing.Down);
            scrollUp.OnClick += scrollUp_OnClick;
            scrollDown.OnClick += scrollDown_OnClick;
            AddChild(scrollUp);
            AddChild(scrollDown);

            // Buy: what the merchant bought from the player, the upgrades, and the merchant's wares.
            int buyWidth = containers[0].ClientWidth;
            // These widgets start with zero-height sections; UpdateBuyContainer sets the real
            // heights and restacks the labels after each rebuild.
            buybackLabel = new Label("Buy back", font, 0, 0, true, false, false);
            buybackContainer = new Widget(0, buybackLabel.Bottom, buyWidth, 0);
            upgradesLabel = new Label("Upgrades", font, 0, buybackContainer.Bottom, true, false, false);
            upgradesContainer = new Widget(0, upgradesLabel.Bottom, buyWidth, 0);
            merchLabel = new Label("Wares", font, 0, upgradesContainer.Bottom, true, false, false);
            merchContainer = new Widget(0, merchLabel.Bottom, buyWidth, 0);
            foreach (var widget in new Widget[] { buybackLabel, buybackContainer, upgradesLabel, upgradesContainer, merchLabel, merchContainer })
            {
                containers[0].AddChild(widget);
            }

            // Services: identifying on the left, removing curses on the right.
            int serviceWidth = (containers[2].ClientWidth - padding.Left) / 2;
            identifyLabel = new Label("Identify", font, 0, 0, true, false, false);
            // The identify column fills the rest of the client height below its label, and the
            // uncurse column copies that height.
            identifyContainer = new Widget(0, identifyLabel.Bottom, serviceWidth, containers[2].ClientHeight - identifyLabel.Bottom);
            uncurseLabel = new Label("Remove curse", font, serviceWidth + padding.Left, 0, true, false, false);
            uncurseContainer = new Widget(uncurseLabel.X, uncurseLabel.Bottom, serviceWidth, identifyContainer.Height);
            foreach (var widget in new Widget[] { identifyLabel, identifyContainer, uncurseLabel, uncurseContainer })
            {
                containers[2].AddChild(widget);
            }

            // Bulk actions.
            sellAllLabel = new Label("Sell all equipment:", font, 0, 0, false, false, false);
            infoBars[1].AddChild(sellAllLabel);
            int x = sellAllLabel.Right + padding.Left;
            // Buttons are laid out left to right from the label's right edge. Each foreach pass
            // gets its own rarity variable, so each lambda sells only its own rarity.
            foreach (var rarity in new[] { ItemRarity.Common, ItemRarity.Uncommon, ItemRarity.Rare })
            {
                var button = new ButtonWidget(rarity.ToString(), font, FontSize, x, 0, font.CalcWidth(rarity.ToString(), FontSize) + 16, lineHeight);
                button.OnClick += w => SellEquipment(rarity);
                infoBars[1].AddChild(button);
                sellAllButtons.Add(button);
                x = button.Right + padding.Left;
            }

            identifyAllLabel = new Label("Identify all:", font, 0, 0, false, false, false);
            // The "--" text is a placeholder until UpdateCurrency writes the total cost of the
            // service list.
            identifyAllButton = new ButtonWidget("--", font, FontSize, identifyAllLabel.Right + padding.Left, 0, 60, lineHeight);
            identifyAllButton.OnClick += IdentifyAll;
            uncurseAllLabel = new Label("Remove all curses:", font, identifyAllButton.Right + padding.Left * 2, 0, false, false, false);
            uncurseAllButton = new ButtonWidget("--", font, FontSize, uncurseAllLabel.Right + padding.Left, 0, 60, lineHeight);
            uncurseAllButton.OnClick += UncurseAll;
            foreach (var widget in new Widget[] { identifyAllLabel, identifyAllButton, uncurseAllLabel, uncurseAllButton })
            {
                infoBars[2].AddChild(widget);
            }

            // Bottom row: the player's money and the close button.
            var closeButton = new ButtonWidget("Close", font, FontSize, 0, 0, font.CalcWidth("Close", FontSize) + 20, lineHeight);
            // Anchors the close button to the bottom-right corner; the currency label shares its
            // row at the left.
            closeButton.SetPosition(Width - padding.Right - closeButton.Width, Height - padding.Bottom - closeButton.Height);
            closeButton.OnClick += closeButton_OnClick;
            AddChild(closeButton);
            currencyLabel = new Label("", font, padding.Left, closeButton.Y, false, false, false);
            AddChild(currencyLabel);

            OnHide += ShopMenu_OnHide;
            OnShow += ShopMenu_OnShow;

            // Starts on the Buy tab so exactly one container and info bar are visible.
            SelectCategory(0);
        }
        #endregion
        #region Events
        /// <summary>
        /// Stops the music when the merchant wants shop music, or when no merchant has been opened
        /// yet.
        /// </summary>
        void ShopMenu_OnHide(Widget source, ref bool cancel)
        {
            if (merchant == null || merchant.PlayMusic)
                Engine.Music.StopAll();
        }

        /// <summary>
        /// Starts the merchant music under the same condition as ShopMenu_OnHide and locks it.
        /// </summary>
        void ShopMenu_OnShow(Widget source, ref bool cancel)
        {
            if (merchant == null || merchant.PlayMusic)
            {
                Engine.Music.PlayMerchantMusic();
                Engine.Music.Locked = true;
            }
        }

        /// <summary>
        /// Lets an owner intercept closing; with no subscriber the window simply hides.
        /// </summary>
        void closeButton_OnClick(Widget source)
        {
            if (OnClosedByPlayer != null)
                OnClosedByPlayer();
            else
                Hide();
        }

        /// <summary>
        /// Maps the clicked tab back to its category index through the shared list order.
        /// </summary>
        void tab_OnClick(Widget source)
        {
            var index = tabs.IndexOf((TabControl)source);
            SelectCategory(index);
        }

        /// <summary>
        /// Hides every category, then shows the chosen one and records it for Scroll; an index
        /// outside the lists throws from the list indexer.
        /// </summary>
        public void SelectCategory(int index)
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                var tab = tabs[i];
                tab.Selected = false;
                containers[i].Hide(false);
                infoBars[i].Hide(false);
            }

            var selectedTab = tabs[index];
            selectedTab.Selected = true;
            containers[index].Show(false);
            infoBars[index].Show(false);
            currentTab = index;
        }


        /// <summary>
        /// Tab width and the container's final size are set afterwards by the constructor, once the
        /// number of tabs is known.
        /// </summary>
        private void AddCategory(string name)
        {
            var lineSize = Font.GetLineSize() * 2;
            var tab = new TabControl(new Rectangle(0, padding.Top, 500, lineSize), name, Font, FontSize, 0.66f, null, true, true);
            tabs.Add(tab);

            var container = new FrameWidget(new Color(0, 0, 0), padding.Left, tab.Bottom, Width - padding.X, Height - tab.Bottom - padding.Bottom, 0.66f);
            containers.Add(container);

            var infoBar = new Widget(padding.Left, container.Bottom + padding.Bottom, 0, 0);
            infoBars.Add(infoBar);
        }

        void scrollUp_OnClick(Widget source)
        {
            // Positive units lower view.Y, which moves the view toward the top of the list.
            double? n = 1;
            Scroll(ref n);
        }

        void scrollDown_OnClick(Widget source)
        {
            double? n = -1;
            Scroll(ref n);
        }

        /// <summary>
        /// Scrolls by zero units only to re-clamp the view after a list has been rebuilt. For
        /// example, if selling shrank the list so its end is above the old view, the view is pulled
        /// back to the new maximum.
        /// </summary>
        public void FixScroll()
        {
            double? n = 0;
            Scroll(ref n);
        }

        /// <summary>
        /// Moves the current container's view by 3.4 lines per unit and rounds to whole pixels; for
        /// example, with a 16-pixel line, one unit moves 54 pixels.
        /// </summary>
        public override void Scroll(ref double? units)
        {
            var scrollContainer = containers[currentTab];
            var view = scrollContainer.View;
            view.Y -= (Calc.Round(units.Value * Font.GetLineSize(Font.DefaultSize) * 3.4f));

            // The bottom of the last child bounds the scroll range. On the Buy tab that is the
            // wares section, which UpdateBuyContainer stacks below the other two.
            var lastChildBottom = scrollContainer.Children.Count > 0 ? scrollContainer.Children[scrollContainer.Children.Count - 1].Bottom : 0;

            // Clamps view.Y between 0 and the content height minus the visible height; when the
            // content fits, the maximum is 0.
            if (view.Y < 0)
                view.Y = 0;
            if (view.Y > Math.Max(lastChildBottom - scrollContainer.ClientHeight, 0))
                view.Y = Math.Max(lastChildBottom - scrollContainer.ClientHeight, 0);

            scrollContainer.SetView(view);
        }

        /// <summary>
        /// Takes a snapshot of the sell slots before selling, because each SellItem rebuilds the
        /// sell container and would change its child list mid-loop.
        /// </summary>
        private void SellEquipment(ItemRarity rarity)
        {
            var slotStack = new Queue<ShopItem>
            (
                containers[1].Children
                    .Where(c => c is ShopItem)
                    .Select(c => (ShopItem)c)
            );

            while (slotStack.Count > 0)
            {
                var slot = slotStack.Dequeue();
                var equipment = slot.Item as IEquippable;
                // Only equipment whose rarity category matches the button is sold; other slots are
                // skipped.
                if (equipment != null && equipment.RarityCategory == rarity)
                    SellItem(slot);
            }
        }

        /// <summary>
        /// Works from a snapshot because IdentifyItem rebuilds identifyContainer. Goes in list
        /// order and stops at the first slot the remaining money cannot pay for.
        /// </summary>
        void IdentifyAll(Widget widget)
        {
            var slotStack = new Queue<ShopItem>
            (
                identifyContainer.Children
                    .Where(c => c is ShopItem)
                    .Select(c => (ShopItem)c)
            );

            while (slotStack.Count > 0)
            {
                var slot = slotStack.Dequeue();
                if (slot.Cost > Engine.Player.Currency)
                    break;

                IdentifyItem(slot);
            }
        }

        /// <summary>
        /// Same pattern as IdentifyAll, over the uncurse list and through UncurseItem.
        /// </summary>
        void UncurseAll(Widget widget)
        {
            var slotStack = new Queue<ShopItem>
            (
                uncurseContainer.Children
                    .Where(c => c is ShopItem)
                    .Select(c => (ShopItem)c)
            );

            while (slotStack.Count > 0)
            {
                var slot = slotStack.Dequeue();
                if (slot.Cost > Engine.Player.Currency)
                    break;

                UncurseItem(slot);
            }
        }

        /// <summary>
        /// Sells several charges at once, but only from a stackable consumable that is not a
        /// favorite; anything else is ignored.
        /// </summary>
        void SellStack(ShopItem slot, int count)
        {
            var consumable = slot.Item as Consumable;
            if (consumable == null || !consumable.IsStack || consumable.Favorite)
                return;

            SellItem(slot, count);
        }

        void SellItem(ShopItem slot)
        {
            SellItem(slot, 1);
        }

        /// <summary>
        /// Pays slot.Cost for each unit; for example, a cost of 7 with a count of 3 adds 21. Totals
        /// grow only for items not marked BoughtItem, which BuyItem sets on merchant purchases.
        /// </summary>
        void SellItem(ShopItem slot, int count)
        {
            if (slot.Item != null && slot.Item.Favorite)
                return;

            Engine.Player.Currency += slot.Cost * count;
            // Passes the new balance to the stats after every change in money, as every
            // transaction here does.
            Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);
            if (!slot.Item.BoughtItem)
                Engine.Player.Stats.IncrementTotalYarnBalls(slot.Cost * count);

            var consumable = slot.Item as Consumable;
            // A stack with one charge left counts as a single item here: it is removed whole and
            // put into buy-back as itself, not as a clone.
            var isStack = consumable != null && consumable.IsStack && consumable.Charges > 1;
            // Selling fewer charges than the stack holds only lowers its charges; selling all of
            // them or more removes the item from the player's inventory.
            if (isStack && consumable.Charges > count)
            {
                consumable.Charges -= count;
            }
            else
            {
                SellInventory.Remove(slot.Item);
            }
                
            // Each pass pushes one entry onto the front of buy-back, up to the buy-back capacity.
            // For example, selling 3 charges from a stack of 5 leaves 2 charges and puts three
            // one-charge copies at the front.
            for (int i = 0; i < Math.Min(count, BuybackInventory.Length); i++)
            {
                // When buy-back is full, the oldest entry at the end is despawned and cleared
                // before the shift, so the shift never runs past the end.
                if (BuybackInventory.IsFull)
                {
                    var lastItem = BuybackInventory[BuybackInventory.Length - 1];
                    lastItem.Despawn();
                    BuybackInventory[BuybackInventory.Length - 1] = null;
                }

                // Shifts every entry one place toward the end, from the back forward, so each
                // value moves before it is overwritten.
                for (int j = BuybackInventory.Length - 2; j >= 0; j--)
                    BuybackInventory[j + 1] = BuybackInventory[j];

                if (isStack)
                {
                    if (slot.Item.Random != null)
                        slot.Item.Random.Next(); //iterate past the removed yarn ball for random number reproducability

                    var copy = (Consumable)slot.Item.Clone(false, true);
                    copy.Charges = 1;
                    BuybackInventory[0] = copy;
                }
                else
                {
                    BuybackInventory[0] = slot.Item;
                }
            }
            
            // Money and inventories have changed, so every list and the currency display are
            // rebuilt.
            UpdateSellContainer();
            UpdateBuyContainer(true, true, true);
            UpdateServiceContainer();
            UpdateCurrency();
        }

        /// <summary>
        /// Purchases from the wares list. Buying anything other than a Golden Ticket while holding
        /// one removes and despawns the first ticket found, using up the discount that
        /// UpdateBuyContainer gives while a ticket is held.
        /// </summary>
        void BuyItem(ShopItem slot)
        {
            bool isGoldenTicket = slot.Item != null && typeof(GoldenTicket).IsAssignableFrom(slot.Item.GetType());
            if(!isGoldenTicket)
            {
                if (Engine.Player != null && Engine.Player.Inventory != null &&  Engine.Player.Inventory.ContainsType(typeof(GoldenTicket), true))
                {
                    for(int i = 0; i < Engine.Player.Inventory.Length; i++)
                    {
                        if(Engine.Player.Inventory[i] != null && typeof(GoldenTicket).IsAssignableFrom(Engine.Player.Inventory[i].GetType()))
                        {
                            var item = Engine.Player.Inventory[i];
                            Engine.Player.Inventory.Remove(item);
                            item.Despawn();
                            break;
                        }
                    }
                }
            }

            BuyItem(slot, merchant.Inventory, merchContainer, false);
        }

        void BuybackItem(ShopItem slot)
        {
            BuyItem(slot, merchant.Buyback, buybackContainer, true);
        }

        /// <summary>
        /// Shared by wares and buy-back. A full inventory is refused with a log line and a sound. A
        /// negative cost or too little money returns without any message.
        /// </summary>
        void BuyItem(ShopItem slot, Inventory inventory, Widget container, bool isBuyBack)
        {
            if (Engine.Player.Inventory.IsFull)
            {
                GameLog.Write("Cannot purchase item: inventory is full");
                Resources.GetSound("sound_nope").Play();
                return;
            }

            var cost = slot.Cost;
            if (Engine.Player.Currency < cost || cost < 0)
                return;

            var item = slot.Item;

            inventory.Remove(item);
            Engine.Player.Inventory.Add(item);

            if (item.DropSound != null)
                item.DropSound.Play();

            // Subtracts the cost, clamped so the balance cannot go below zero.
            var total = Engine.Player.Currency - cost >= 0 ? cost : Engine.Player.Currency;
            Engine.Player.Currency -= total;
            Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);

            // Buying back an item that was not bought from a merchant takes back the total that
            // SellItem added when it was sold.
            if (isBuyBack && !slot.Item.BoughtItem)
                Engine.Player.Stats.IncrementTotalYarnBalls(-total);
            
            // Wares are marked BoughtItem, so selling them later adds nothing to the total earned
            // and counts them as items bought.
            if(isBuyBack == false)
            {
                item.BoughtItem = true;
                if(Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementItemsBought(1);
                }
            }

            UpdateSellContainer();
            UpdateBuyContainer(true, true, true);
            UpdateServiceContainer();
            UpdateCurrency();

            // The achievement unlocks after the item is in the player's inventory and every list
            // has been refreshed.
            if (item is GoldenTicket)
                Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_GOLDEN_TICKET]);
        }

        /// <summary>
        /// Upgrades need no inventory room: the upgrade is taken from the shop's copy and unlocked
        /// on the player, with the same cost checks as BuyItem.
        /// </summary>
        void BuyUpgrade(ShopItem slot)
        {
            var cost = slot.Cost;
            if (Engine.Player.Currency < cost || cost < 0)
                return;

            var item = slot.Item as Upgrade;

            if (item == null)
                return;

            upgrades.Remove(item);
            Engine.Player.UnlockUpgrade(item, false);

            if (item.DropSound != null)
                item.DropSound.Play();

            var total = Engine.Player.Currency - cost >= 0 ? cost : Engine.Player.Currency;
            Engine.Player.Currency -= total;
            Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);

            UpdateSellContainer();
            UpdateBuyContainer(true, true, true);
            UpdateServiceContainer();
            UpdateCurrency();
        }

        /// <summary>
        /// Only equipment can be identified. The money spent is also added to the identify stat,
        /// and the buy lists are not rebuilt because they do not depend on this.
        /// </summary>
        void IdentifyItem(ShopItem slot)
        {
            var cost = slot.Cost;
            var item = slot.Item as IEquippable;
            if (item == null || Engine.Player.Currency < cost || cost < 0)
                return;

            var total = Engine.Player.Currency - cost >= 0 ? cost : Engine.Player.Currency;
            Engine.Player.Currency -= total;
            Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);
            Engine.Player.Stats.IncrementIdentifySpent(total);

            Engine.Player.Identify(item);

            UpdateSellContainer();
            UpdateServiceContainer();
            UpdateCurrency();
        }

        /// <summary>
        /// Mirrors IdentifyItem for curses, charging through the uncurse stat.
        /// </summary>
        void UncurseItem(ShopItem slot)
        {
            var cost = slot.Cost;
            var item = slot.Item as IEquippable;
            if (item == null || Engine.Player.Currency < cost || cost < 0)
                return;

            var total = Engine.Player.Currency - cost >= 0 ? cost : Engine.Player.Currency;
            Engine.Player.Currency -= total;
            Engine.Player.Stats.SetMaxYarnBalls(Engine.Player.Currency);
            Engine.Player.Stats.IncrementUncurseSpent(total);

            Engine.Player.Uncurse(item, true);

            UpdateSellContainer();
            UpdateServiceContainer();
            UpdateCurrency();
        }

        /// <summary>
        /// Removes children from last to first, so each removal leaves the indices still to be
        /// visited unchanged.
        /// </summary>
        void ClearChildren(Widget widget)
        {
            for (int i = widget.Children.Count - 1; i >= 0; i--)
                widget.RemoveChild(widget.Children[i]);
        }

        /// <summary>
        /// Refreshes the buy-back and wares slots and the balance text. It then sums the identify
        /// and uncurse lists to label and enable the bulk buttons.
        /// </summary>
        void UpdateCurrency()
        {
            var availableCurrency = Engine.Player.Currency;
            UpdateCurrency(buybackContainer, availableCurrency);
            UpdateCurrency(merchContainer, availableCurrency);

            currencyLabel.Text = "\uE000" + Engine.Player.Currency.ToStringInvariant();

            var idTotal = 0;
            foreach (var widget in identifyContainer.Children)
            {
                var item = widget as ShopItem;
                if (item != null)
                    idTotal += item.Cost;
            }
            // An empty list shows "--" instead of 0.
            identifyAllButton.Text = idTotal > 0 ? idTotal.ToStringInvariant() : "--";

            var ucTotal = 0;
            foreach (var widget in uncurseContainer.Children)
            {
                var item = widget as ShopItem;
                if (item != null)
                    ucTotal += item.Cost;
            }
            uncurseAllButton.Text = ucTotal > 0 ? ucTotal.ToStringInvariant() : "--";

            // A bulk button is enabled only if the player can pay for the whole list. Otherwise
            // its text is shown in the decreased-attribute colour, or white if the list is empty.
            // For example, costs of 20 and 40 against a balance of 50 show a disabled "60".
            if (availableCurrency >= idTotal && idTotal > 0)
            {
                identifyAllLabel.Enable();
                identifyAllButton.Enable();
                identifyAllButton.FontColor = Color.White;
            }
            else
            {
                identifyAllLabel.Disable();
                identifyAllButton.Disable();
                identifyAllButton.FontColor = idTotal > 0 ? Engine.Colors.DecreasedAttribute : Color.White;
            }

            if (availableCurrency >= ucTotal && ucTotal > 0)
            {
                uncurseAllLabel.Enable();
                uncurseAllButton.Enable();
                uncurseAllButton.FontColor = Color.White;
            }
            else
            {
                uncurseAllLabel.Disable();
                uncurseAllButton.Disable();
                uncurseAllButton.FontColor = ucTotal > 0 ? Engine.Colors.DecreasedAttribute : Color.White;
            }
        }

        /// <summary>
        /// A slot is enabled when its cost is not negative and the player can afford it. A negative
        /// availableCurrency, such as the -1 the sell list passes, skips the money check.
        /// </summary>
        void UpdateCurrency(Widget container, int availableCurrency)
        {
            foreach (var widget in container.Children)
            {
                var item = widget as ShopItem;
                if (item != null)
                {
                    if ((availableCurrency >= item.Cost || availableCurrency < 0) && item.Cost >= 0)
                        item.Enable();
                    else
                        item.Disable();
                }
            }
        } 

        /// <summary>
        /// Charges 20 per bonus still unidentified; for example, three hidden bonuses cost 60.
        /// Anything that is not equipment costs a flat 20. The scalar parameter only fits the
        /// Func&lt;IItem, double, int&gt; signature.
        /// </summary>
        int IdentifyCost(IItem item, double scalar)
        {
            var equipment = item as IEquippable;
            return equipment != null ? equipment.Bonuses.Where(b => b.GetRawUnidentified()).Count() * 20 : 20;
        }

        /// <summary>
        /// Charges 35 per bonus whose curse is above None, so two cursed bonuses cost 70;
        /// non-equipment costs a flat 35.
        /// </summary>
        int UncurseCost(IItem item, double scalar)
        {
            var equipment = item as IEquippable;
            return equipment != null ? equipment.Bonuses.Where(b => b.Curse > CurseSeverity.None).Count() * 35 : 35;
        }

        /// <summary>
        /// The default pricing, used when no cost function is passed: Item.ScaleCost with the
        /// caller's scalar.
        /// </summary>
        int ScaleCost(IItem item, double scalar)
        {
            var cost = Item.ScaleCost(item, true, scalar);
            return cost;
        }

        void AddItemsToContainer(Inventory inventory, Widget container, Action<ShopItem> onClick, bool showStackValue, double scalar = 1, int availableCurrency = -1, int rowSize = 1, bool sellStackButton = false)
        {
            AddItemsToContainer(inventory as IEnumerable<IItem>, container, onClick, showStackValue, scalar, availableCurrency, rowSize, sellStackButton);
        }

        /// <summary>
        /// Prices through ScaleCost; the service lists call the overload below directly with their
        /// own cost functions.
        /// </summary>
        void AddItemsToContainer(IEnumerable<IItem> items, Widget container, Action<ShopItem> onClick, bool showStackValue, double scalar = 1, int availableCurrency = -1, int rowSize = 1, bool sellStackButton = false)
        {
            AddItemsToContainer(items, container, onClick, ScaleCost, showStackValue, scalar, availableCurrency, rowSize, sellStackButton);
        }

        /// <summary>
        /// Rebuilds a container as a grid of rowSize columns, each container.Width / rowSize wide,
        /// prices each item through getCost, and finally applies UpdateCurrency. Null entries are
        /// skipped and take no cell.
        /// </summary>
        void AddItemsToContainer(IEnumerable<IItem> items, Widget container, Action<ShopItem> onClick, Func<IItem, double, int> getCost, bool showStackValue, double scalar = 1, int availableCurrency = -1, int rowSize = 1, bool sellStackButton = false)
        {
            ClearChildren(container);
            var x = 0;
            var y = 0;

            var itemCount = 0;

            var slotWidth = container.Width / rowSize;
        
            foreach (var item in items)
            {
                if (item == null)
                    continue;

                var slot = new ShopItem(Font, x, y, slotWidth, getCost(item, scalar), item, showStackValue);
                container.AddChild(slot);

                // The slot is cast back from the sender so callers get the ShopItem itself.
                slot.OnClick += (w) => onClick((ShopItem)w);

                // Only the sell list asks for these buttons; they route to SellStack, which
                // ignores anything that is not a non-favorite stack.
                if (sellStackButton)
                {
                    slot.AddSellStackButtons();
                    slot.OnSellStack += SellStack;
                }

                itemCount++;
                // After every rowSize slots the next slot starts a new row one slot height lower.
                // For example, with rowSize 2 and width 400, slots go to (0,0), (200,0), then
                // (0,h).
                if (itemCount % rowSize == 0)
                {
                    x = 0;
                    y += slot.Height;
                }
                else
                    x += slotWidth;
            }

            UpdateCurrency(container, availableCurrency);
        }

        /// <summary>
        /// Lists both equipped and carried items; Distinct drops an item that appears in both. The
        /// same item can appear in both the identify and uncurse lists.
        /// </summary>
        void UpdateServiceContainer()
        {
            List<IItem> items = new List<IItem>();
            items.AddRange(Equipment);
            items.AddRange(SellInventory);
            AddItemsToContainer(
                items
                    .Distinct()
                    .Where(i => i is IEquippable && ((IEquippable)i).IsUnidentified(true)), 
                identifyContainer, IdentifyItem, IdentifyCost, true, 1, Engine.Player.Currency);

            AddItemsToContainer(
                items
                    .Distinct()
                    .Where(i => i is IEquippable && ((IEquippable)i).IsCursed(true)), 
                uncurseContainer, UncurseItem, UncurseCost, true, 1, Engine.Player.Currency);

            FixScroll();
        }

        /// <summary>
        /// Favorites are filtered out so they cannot be sold. The -1 for currency keeps sell slots
        /// enabled whatever the balance.
        /// </summary>
        void UpdateSellContainer()
        {
            AddItemsToContainer(SellInventory.Where(i => i == null || !i.Favorite), containers[1], SellItem, true, SellPriceScalar, -1, 1, true);
            FixScroll();
        }

        /// <summary>
        /// The flags choose which sections to rebuild, but the restacking below always runs.
        /// Holding a Golden Ticket halves ware prices only: Max(0, 1 - 0.5) = 0.5. Buy-back stays
        /// at SellPriceScalar with no discount.
        /// </summary>
        void UpdateBuyContainer(bool buyback, bool merch, bool upgrades)
        {
            double discountPercent = 0;
            if (Engine.Player != null && Engine.Player.Inventory != null &&  Engine.Player.Inventory.ContainsType(typeof(GoldenTicket), true))
            {
                discountPercent = 0.50;
            }
            var modifiedScalar = Math.Max(0, 1 - discountPercent);

            if (buyback)
            {
                AddItemsToContainer(BuybackInventory, buybackContainer, BuybackItem, false, SellPriceScalar, Engine.Player.Currency);
                // Each section's height is set to its last slot's bottom, or 0 when empty, so the
                // restacking can tell empty sections from filled ones.
                buybackContainer.SetHeight(buybackContainer.Children.Count > 0
                                    ? buybackContainer.Children[buybackContainer.Children.Count - 1].Bottom
                                    : 0);
            }

            if (upgrades)
            {
                AddItemsToContainer(this.upgrades, this.upgradesContainer, BuyUpgrade, false, 1, Engine.Player.Currency);
                this.upgradesContainer.SetHeight(this.upgradesContainer.Children.Count > 0
                                    ? this.upgradesContainer.Children[this.upgradesContainer.Children.Count - 1].Bottom
                                    : 0);
            }

            if (merch)
            {
                AddItemsToContainer(BuyInventory, merchContainer, BuyItem, false, modifiedScalar, Engine.Player.Currency);
                merchContainer.SetHeight(merchContainer.Children.Count > 0
                                    ? merchContainer.Children[merchContainer.Children.Count - 1].Bottom
                                    : 0);
            }

            // Empty sections are hidden and the next label moves up in their place. For example,
            // with no buy-back but some upgrades, "Upgrades" starts at 0 and "Wares" follows the
            // upgrade slots.
            if (buybackContainer.Height > 0)
            {
                buybackLabel.Show(false);
                buybackContainer.Show(false);
                upgradesLabel.SetY(buybackContainer.Bottom);
                this.upgradesContainer.SetY(upgradesLabel.Bottom);
            }
            else
            {
                buybackLabel.Hide(false);
                buybackContainer.Hide(false);
                upgradesLabel.SetY(0);
                this.upgradesContainer.SetY(upgradesLabel.Bottom);
            }

            if (this.upgradesContainer.Height > 0)
            {
                upgradesLabel.Show(false);
                this.upgradesContainer.Show(false);
                merchLabel.SetY(this.upgradesContainer.Bottom);
                merchContainer.SetY(merchLabel.Bottom);
            }
            else
            {
                upgradesLabel.Hide(false);
                this.upgradesContainer.Hide(false);
                // With both sections above empty, the wares label moves to the top.
                if (buybackContainer.Height > 0)
                    merchLabel.SetY(buybackContainer.Bottom);
                else
                    merchLabel.SetY(0);
                merchContainer.SetY(merchLabel.Bottom);
            }

            if (merchContainer.Height > 0)
            {
                merchLabel.Show(false);
                merchContainer.Show(false);
            }
            else
            {
                merchLabel.Hide(false);
                merchContainer.Hide(false);
            }

            // The Buy list's length may have changed, so the view is re-clamped.
            FixScroll();
        }

        #endregion

        #region Methods
        /// <summary>
        /// While visible, advances every ware, upgrade and buy-back item each frame; this needs
        /// Open to have set the merchant and the upgrades copy.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (Visible)
            {
                foreach (var item in BuyInventory)
                {
                    if (item != null)
                        item.Update(currentTime);
                }

                foreach (var upgrade in upgrades)
                {
                    if (upgrade != null)
                        upgrade.Update(currentTime);
                }

                foreach (var item in BuybackInventory)
                {
                    if (item != null)
                        item.Update(currentTime);
                }
            }
            return base.Update(currentTime);
        }

        /// <summary>
        /// Copies the upgrades into a 256-slot inventory, builds every list, and updates currency
        /// last so the bulk buttons price the fresh service lists. It then runs each item's Update
        /// once and resets every view to the top before showing the window as a dialog.
        /// </summary>
        public void Open(Merchant merchant)
        {
            this.merchant = merchant;
            upgrades = new Inventory(256);
            foreach (var upgrade in Engine.Player.AvailableUpgrades)
                upgrades.Add(upgrade);

            UpdateBuyContainer(true, true, true);
            UpdateSellContainer();
            UpdateServiceContainer();
            UpdateCurrency();

            foreach (var item in BuyInventory)
            {
                if (item != null)
                    item.Update(Timing.GameTime);
            }

            foreach (var item in BuybackInventory)
            {
                if (item != null)
                    item.Update(Timing.GameTime);
            }

            foreach (var container in containers)
            {
                container.SetView(Point.Zero);
            }

            ShowDialog();
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Draws the merchant picture first so the window renders over it. It is centred
            // vertically on the screen and moved right by half of the space left of the window
            // beyond 180. For example, X = 400 gives -40 + 220 / 2 = 70.
            var catman = Resources.GetTexture("catmerchant_large");
            var borderX = Math.Max(0, X - 180);
            batch.Draw(catman, new Vector2(-40 + borderX / 2, (GuiManager.ScreenHeight - catman.Height) / 2), Color.White);

            base.Render(batch, x, y);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Both merchant-backed inventories dereference the field set in Open; the player's
        /// inventory and equipment come from Engine.Player.
        /// </summary>
        Inventory BuyInventory { get { return merchant.Inventory; } }
        Inventory BuybackInventory { get { return merchant.Buyback; } }
        Inventory SellInventory { get { return Engine.Player.Inventory; } }
        Equipment Equipment { get { return Engine.Player.Equipment; } }        
        #endregion
    }
}
