/*
 * Builds the main game mode's on-screen HUD and menus, then holds the event handlers those widgets
 * call. InitializeGUI clears the GUI and creates each widget in an order where later ones read
 * earlier ones' position or size, or receive them as constructor arguments. It restores two hidden
 * options and wires click, hide and drop events to the handlers below. It ends by loading a saved
 * layout from guiFile. SaveGui writes that file whenever the combat log is dropped. The in-game
 * menu, options menu and statistics view hand control back and forth through Show and Hide.
 */
using System;

using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using MidBoss.GUI;
using MidBoss.Items;

namespace MidBoss.GameModes
{
    public partial class MainGame : SteppedGameMode, IMidBossGameMode
	{
        /// <summary>
        /// Status must exist before menuButtons, healthbar before the other bars and buffsWidget,
        /// miniMap before turnDisplay and abilitiesWidget are placed, and statusMenu and
        /// itemQuickbar before equipWindow. Reordering these blocks would read positions of widgets
        /// that haven't been created or placed yet.
        /// </summary>
        private void InitializeGUI()
        {
            Log.WriteLine("Initializing game GUI");
            #region Notifications
            Log.WriteLine("\tInitializing notifications class");
            // Notifications gets its font and GUI here, before the widgets exist; its AddBefore
            // widget is set further down, once statusMenu is created.
            Notifications.Font = notifyFont;
            Notifications.GUI = GUI;
            #endregion

            #region GUI widgets
            //Clear the GUI to prepare for widget creation
            GUI.Clear(false);

            #region Item labels
            Log.WriteLine("\tCreating item label container");
            itemLabelContainer = new ItemLabelContainer(this, player);
            GUI.Add(itemLabelContainer);
            // itemLabelsToggled is only overwritten when the key exists and the stored option is a
            // GameOption<bool>; otherwise the `as` cast yields null and the field keeps its
            // previous value.
            GameOption<bool> itemLabelsOption;
            if (Options.Menu.HiddenOptions.ContainsKey("Item labels toggled"))
            {
                itemLabelsOption = Options.Menu.HiddenOptions["Item labels toggled"] as GameOption<bool>;
                if (itemLabelsOption != null)
                {
                    itemLabelsToggled = itemLabelsOption.CastedValue;
                }
            }
            #endregion

            #region Controls overlay
            Log.WriteLine("\tCreating controls overlay");
            controlsOverlay = new ControlsOverlay();
            // The controls overlay is added to the GUI but starts hidden.
            controlsOverlay.Hide(false);
            GUI.Add(controlsOverlay);
            #endregion

            #region Status widget
            Log.WriteLine("\tCreating status widget");
            // The Y passed here is 0 because the real Y depends on status.Height, which is only
            // known after construction.
            status = new StatusWidget(GUI.DefaultFont, 15+Engine.GuiMargin, 0, Content);
            // Bottom-aligns the widget. E.g. with Height 720, status.Height 40 and GuiMargin 10, Y
            // = 720 - 15 - 40 - 10 = 655.
            status.SetY(Height - 15 - status.Height - Engine.GuiMargin);
            status.Mirrored = true;
            GUI.Add(status);
            #endregion

            #region Buttons
            Log.WriteLine("\tCreating onscreen menu buttons");
            menuButtons = new MenuButtons(GUI.DefaultFont, bindFont);
            // Stacks the menu buttons 5 px above the status widget at the same X, so status must
            // already be positioned.
            menuButtons.SetPosition(status.X, status.Y - 5 - menuButtons.Height);
            GUI.Add(menuButtons);
            #endregion

            #region Healthbar
            // One generator is shared by all three bars, and each bar takes two separate
            // NextDouble draws from it.
            Galsavel.Framework.Random.MersenneTwister random = new Galsavel.Framework.Random.MersenneTwister();
            Log.WriteLine("\tCreating healthbar widget");
            // The single healthbar texture is cut into six 15 px high slices by the rectangles
            // below, and the same slices are reused by all three bars.
            var bar = Content.LoadTexture("widgets\\healthbar");
            // X is 0 for now, width is 256 and Y sits 53 px plus the margin above the bottom; X is
            // centred once the widget's Width is known.
            healthbar = new MidBoss.GUI.Healthbar(GUI.DefaultFont,
                GUI.DefaultFont.DefaultSize,
                Engine.Colors.Healthbar,
                0,
                Height - 53 - Engine.GuiMargin,
                256,
                Content.LoadEffect2D("shaders\\shine"),
                Content.LoadTexture("widgets\\clouds"),
                new SourceTexture(bar, new Rectangle(24, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(21, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(18, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(0, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(9, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(26, 0, 2, 15)),
                true,
                random.NextDouble(), random.NextDouble());
            // E.g. with Width 1280 and a bar Width of 256, X = (1280 - 256) / 2 = 512.
            healthbar.SetX((Width - healthbar.Width) / 2);
            // GetValue is a lambda, so it reads player.Mobile each time it is called rather than
            // once here. With no mobile it reports (0, 0); otherwise it reports the current health
            // (cast through BaseAttribute to int) paired with Health.Max.
            healthbar.GetValue = () => player.Mobile != null ? new System.Collections.Generic.KeyValuePair<int, int>((int)((MidBoss.Entities.Attributes.BaseAttribute)player.Mobile.Health), player.Mobile.Health.Max) : new System.Collections.Generic.KeyValuePair<int, int>(0, 0);
            GUI.Add(healthbar);
            healthbar.ToolTipEnabled = true;
            healthbar.ToolTip.Opacity = Engine.ToolTipOpacity;
            healthbar.ToolTip.Color = Engine.Colors.ToolTipBackground;
            healthbar.ToolTip.Title = "Health";
            healthbar.ToolTip.Text = "Number of hit points.";
            // When bar tooltips are disabled in Engine, the bar is made click-through.
            healthbar.ClickThrough = Engine.DisableBarToolTips;
            #endregion

            #region Staminabar
            Log.WriteLine("\tCreating staminabar widget");
            stabar = new MidBoss.GUI.Healthbar(GUI.DefaultFont,
                GUI.DefaultFont.DefaultSize,
                Engine.Colors.Staminabar,
                healthbar.X + healthbar.Width / 2 - 5,
                healthbar.Y + 20,
                196,
                Content.LoadEffect2D("shaders\\shine"),
                Content.LoadTexture("widgets\\clouds"),
                new SourceTexture(bar, new Rectangle(24, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(21, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(18, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(0, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(9, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(26, 0, 2, 15)),
                true,
                random.NextDouble(), random.NextDouble());
            // Makes the bar's right edge end 5 px left of the healthbar centre. E.g. healthbar X
            // 512, width 256: centre 640, start 635, and with width 196 the bar spans 439 to 635.
            stabar.SetX(stabar.X - stabar.Width);
            // Same lazy pattern as the healthbar, reading Stamina instead of Health.
            stabar.GetValue = () => player.Mobile != null ? new System.Collections.Generic.KeyValuePair<int, int>((int)((MidBoss.Entities.Attributes.BaseAttribute)player.Mobile.Stamina), player.Mobile.Stamina.Max) : new System.Collections.Generic.KeyValuePair<int, int>(0, 0);
            GUI.Add(stabar);
            stabar.ToolTipEnabled = true;
            stabar.ToolTip.Opacity = Engine.ToolTipOpacity;
            stabar.ToolTip.Color = Engine.Colors.ToolTipBackground;
            stabar.ToolTip.Title = "Stamina";
            stabar.ToolTip.Text = "Used for physical attacks and skills." + Environment.NewLine + "Regenerates while active, pass turns or rest to regain faster.";
            stabar.ClickThrough = Engine.DisableBarToolTips;
            #endregion

            #region Manabar
            Log.WriteLine("\tCreating manabar widget");
            // Starts 5 px right of the healthbar centre and reuses stabar.Width, so the mana and
            // stamina bars mirror each other around the centre with a 10 px gap; stabar must
            // already exist.
            spbar = new MidBoss.GUI.Healthbar(GUI.DefaultFont,
                GUI.DefaultFont.DefaultSize,
                Engine.Colors.Manabar,
                healthbar.X + healthbar.Width / 2 + 5,
                healthbar.Y + 20,
                stabar.Width,
                Content.LoadEffect2D("shaders\\shine"),
                Content.LoadTexture("widgets\\clouds"),
                new SourceTexture(bar, new Rectangle(24, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(21, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(18, 0, 1, 15)),
                new SourceTexture(bar, new Rectangle(0, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(9, 0, 8, 15)),
                new SourceTexture(bar, new Rectangle(26, 0, 2, 15)),
                true,
                random.NextDouble(), random.NextDouble());
            // Same lazy pattern, reading Mana.
            spbar.GetValue = () => player.Mobile != null ? new System.Collections.Generic.KeyValuePair<int, int>((int)((MidBoss.Entities.Attributes.BaseAttribute)player.Mobile.Mana), player.Mobile.Mana.Max) : new System.Collections.Generic.KeyValuePair<int, int>(0, 0);
            GUI.Add(spbar);
            spbar.ToolTipEnabled = true;
            spbar.ToolTip.Opacity = Engine.ToolTipOpacity;
            spbar.ToolTip.Color = Engine.Colors.ToolTipBackground;
            spbar.ToolTip.Title = "Mana";
            spbar.ToolTip.Text = "Used for magical abilities." + Environment.NewLine + "Does not regenerate while active; pass turns or rest to regain mana.";
            spbar.ClickThrough = Engine.DisableBarToolTips;
            #endregion

            #region Buffs widget
            Log.WriteLine("\tCreating buffs widget");
            // Anchored at the healthbar's horizontal centre, 6 px above its top.
            buffsWidget = new BuffsWidget(player, healthbar.X + healthbar.Width / 2, healthbar.Y - 6);
            GUI.Add(buffsWidget);
            #endregion

            #region Turn display
            Log.WriteLine("\tCreating turn display widget");
            // Created at (0, 0) and hidden; its real position is set after the minimap exists.
            turnDisplay = new TurnDisplay(Content, 0, 0, 32, 4, 6);
            turnDisplay.Hide(false);
            GUI.Add(turnDisplay);
            #endregion

            #region Minimap
            Log.WriteLine("\tCreating minimap");
            // A miniMapSize square in the top-right corner, inset by 15 px plus GuiMargin. It is
            // only added to the GUI later, after the bars and quickbars.
            miniMap = new MiniMap("MiniMap", new Rectangle(Width - 15 - miniMapSize - Engine.GuiMargin, 15 + Engine.GuiMargin, miniMapSize, miniMapSize), GUI.DefaultFont, GUI.DefaultFont.DefaultSize, level, Content);

            //Minimap button
            miniMapButton = new ImageWidget(Resources.GetTexture("mapbutton_maximize"));
            // Places the button 5 + 16 px left of the minimap's right edge and 5 px below its top,
            // so it sits inside the minimap's top-right corner.
            miniMapButton.SetPosition(Width - 15 - Engine.GuiMargin - 5 - 16, 15 + Engine.GuiMargin + 5);
            // The button is drawn at 75% white when idle and full white while hovered.
            miniMapButton.Color = Color.White * 0.75f;
            miniMapButton.OnMouseOver += delegate(Widget w, int x, int y)
            {
                miniMapButton.Color = Color.White;
            };
            miniMapButton.OnMouseOut += delegate(Widget w, int x, int y)
            {
                miniMapButton.Color = Color.White * 0.75f;
            };
            // The click sound is optional: if the resource lookup returns null, the map still
            // toggles silently.
            miniMapButton.OnClick += delegate(Widget w)
            {
                ToggleMap();
                Sound sound = Resources.GetSound("sound_ui_click");
                if (sound != null) { sound.Play(); }
            };
            miniMapButton.ToolTipEnabled = true;
            miniMapButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            miniMapButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
            miniMapButton.ToolTip.Text = "Toggle map size";

            // Right-aligns the turn display under the minimap: 32 matches the width-like value
            // given to its constructor, plus a 4 px inset, and it sits 8 px below the minimap.
            turnDisplay.SetX(miniMap.Right - 32 - 4);
            turnDisplay.SetY(miniMap.Bottom + 8);
            #endregion

            #region Log
            Log.WriteLine("\tCreating combat log");
            // The combat log sits at (15, 15) with a 250 x 150 size.
            log = new GameLog("CombatLog", GUI.DefaultFont, GUI.DefaultFont.DefaultSize, 15, 15, 250, 150, Engine.Colors.LogBackground);
            // Marked serializable, so it takes part in the saved layout; dropping it after a drag
            // calls SaveGui, which writes the whole GUI to guiFile.
            log.Serializable = true;
            log.OnDrop += SaveGui;
            GUI.Add(log);
            #endregion

            #region Abilitybar
            Log.WriteLine("\tCreating abilities widget");
            // Horizontally anchored at the screen centre with its Y equal to the minimap's top. It
            // uses two-thirds of the default font size, and using an ability routes through
            // ActivateAbility.
            abilitiesWidget = new AbilitiesWidget(GUI.DefaultFont, GUI.DefaultFont.DefaultSize * 0.66f, bindFont, player, Width / 2, miniMap.Y, CanThrow);
            abilitiesWidget.OnUseAbility += ActivateAbility;
            GUI.Add(abilitiesWidget);
            #endregion

            #region Itembar
            Log.WriteLine("\tCreating item quickbar");
            // Placed 6 px below the abilities widget, so abilitiesWidget must be created first.
            itemQuickbar = new ItemQuickbar(GUI.DefaultFont, GUI.DefaultFont.DefaultSize * 0.66f, bindFont, Width / 2, abilitiesWidget.Bottom + 6);
            GUI.Add(itemQuickbar);
            // Quickbar contents stored on the player are applied once and then cleared, so a later
            // InitializeGUI won't apply them again.
            if (player.QuickbarXml != null)
            {
                itemQuickbar.LoadFromXml(player.QuickbarXml);
                player.QuickbarXml = null;
                itemQuickbar.SwitchState();
                itemQuickbar.SwitchState(); //Compensate for menutoggle from bind keys sequence
            }
            #endregion

            //Let minimap be on top of other widgets when in same place
            GUI.Add(miniMap);
            // The minimap is drawn at 20% opacity normally and at Engine.MinimapOpacity when
            // maximized.
            miniMap.Alpha = 0.2f;
            miniMap.MaximizedAlpha = Engine.MinimapOpacity;
            // Added right after the minimap, so by the same ordering the toggle button stays above
            // it.
            GUI.Add(miniMapButton);

            #region Game over
            Log.WriteLine("\tCreating game over text");
            // The game-over widget receives this game mode as well as both fonts.
            gameOverText = new GameOverWidget(this, menuFont, GUI.DefaultFont);
            GUI.Add(gameOverText);
            #endregion

            #region Status menu
            Log.WriteLine("\tCreating status menu");
            statusMenu = new StatusMenu(Engine.Colors.StatusMenuBackground);
            // Centred on screen and hidden until opened.
            statusMenu.SetX((Width - statusMenu.Width) / 2);
            statusMenu.SetY((Height - statusMenu.Height) / 2);
            statusMenu.Hide(false);
            GUI.Add(statusMenu);

            // Notifications gets statusMenu as its AddBefore widget, which is why this assignment
            // must follow the statusMenu creation.
            Notifications.AddBefore = statusMenu;
            #endregion

            #region Forms window
            Log.WriteLine("\tCreating forms menu");
            formsWindow = new FormsWindow(player, GUI.DefaultFont, GUI.DefaultFont.DefaultSize, Content, Engine.Colors.FormsMenuBackground);
            formsWindow.SetPosition((Width - formsWindow.Width) / 2, (Height - formsWindow.Height) / 2);
            formsWindow.Hide(false);
            GUI.Add(formsWindow);
            #endregion

            #region Equip window
            Log.WriteLine("\tCreating equipment menu");
            // The equip window takes both statusMenu and itemQuickbar, so both must already exist.
            equipWindow = new EquipWindow(player, GUI.DefaultFont, GUI.DefaultFont.DefaultSize, Content, statusMenu, Engine.Colors.ItemsMenuBackground, itemQuickbar);
            // X is the smaller of "full width with 16 px to spare at the right" and "collapsed
            // width centred". Y is centred but clamped to lie at least 6 px below the item
            // quickbar and no lower than the screen bottom.
            equipWindow.SetPosition(
                Math.Min(Width - equipWindow.FullWidth - 16, (Width - equipWindow.CollapsedWidth) / 2),
                Calc.Clamp((Height - equipWindow.Height) / 2, itemQuickbar.Bottom + 6, Height - equipWindow.Height)
            );
            equipWindow.Hide(false);
            GUI.Add(equipWindow);
            // Gives the quickbar a back-reference to the window that was just built with it, so
            // the two refer to each other.
            itemQuickbar.EquipWindow = equipWindow;

            // Falls back to centring the full width when the window would reach the margin. E.g.
            // Width 1280, FullWidth 900, CollapsedWidth 500, GuiMargin 10: X = min(364, 390) =
            // 364, and 364 + 900 = 1264 >= 1262, so X becomes (1280 - 900) / 2 = 190.
            if (equipWindow.X + equipWindow.FullWidth >= Width - Engine.GuiMargin - 8)
            {
                equipWindow.SetX((Width - equipWindow.FullWidth) / 2);
            }
            // Restores the collapsed state the same way the item-label option is restored above; a
            // missing key or non-bool option leaves IsCollapsed as constructed.
            if (Options.Menu.HiddenOptions.ContainsKey("Equip stats collapsed"))
            {
                GameOption<bool> collapsedOption = Options.Menu.HiddenOptions["Equip stats collapsed"] as GameOption<bool>;
                if (collapsedOption != null)
                {
                    equipWindow.IsCollapsed = collapsedOption.CastedValue;
                }
            }
            #endregion

            #region Shop menu
            Log.WriteLine("\tCreating shop menu");
            shopMenu = new ShopMenu(Content, GUI.DefaultFont);
            // Centred, but at least 180 px from the left and ending at least 16 px before the
            // right edge; because Min is applied last, the right limit wins when both conflict.
            // E.g. Width 1280, shop width 600: centred 340 stays 340.
            shopMenu.SetPosition(
                Math.Min(Math.Max((Width - shopMenu.Width) / 2, 180), Width - 16 - shopMenu.Width),
                (Height - shopMenu.Height) / 2
            );
            // Closing the shop by the player routes through CloseShop.
            shopMenu.OnClosedByPlayer += CloseShop;
            shopMenu.Hide(false);
            GUI.Add(shopMenu);
            #endregion

            #region Statistics
            Log.WriteLine("\tCreating statistics view");
            statisticsView = new StatisticsView(true, Content, GUI.DefaultFont);
            statisticsView.SetPosition((Width - statisticsView.Width) / 2, (Height - statisticsView.Height) / 2);
            statisticsView.Hide(false);
            // Hiding the statistics view brings the in-game menu back through StatsView_OnHide.
            statisticsView.OnHide += StatsView_OnHide;
            GUI.Add(statisticsView);
            #endregion

            #region Cheats
            Log.WriteLine("\tCreating cheats menu");
            // The cheat menu is anchored at the screen centre; each AddCheat pairs a label with
            // the method it runs, and the menu starts hidden.
            cheats = new CheatMenu(Width / 2, Height / 2);
            GUI.Add(cheats);
            cheats.AddCheat("Immortality", Immortality);
            cheats.AddCheat("Heal", Heal);
            cheats.AddCheat("Reveal map", RevealMap);
            cheats.AddCheat("Toggle clipping", ToggleClip);
            cheats.AddCheat("Level up", LevelUp);
            cheats.AddCheat("Speed hack", SpeedHack);
            cheats.AddCheat("Omniscience", Omniscience);
            cheats.AddCheat("Super stealth", SuperStealth);
            cheats.AddCheat("Learn abilities", LearnAbilities);
            cheats.AddCheat("Floor down", FloorDown);
            cheats.AddCheat("Floor up", FloorUp);
            cheats.AddCheat("Super saiyimp", SuperSaiyimp);
            cheats.AddCheat("Give money", GiveMoney);
            cheats.Hide(false);
            #endregion

            #region Mid widget
            Log.WriteLine("\tCreating mid widget");
            midIndicator = new MidIndicator(Content, GUI.DefaultFont);
            // Bottom-right corner, 32 px plus GuiMargin in from both edges.
            midIndicator.SetPosition(Width - 32 - midIndicator.Width - Engine.GuiMargin, Height - 32 - midIndicator.Height - Engine.GuiMargin);
            GUI.Add(midIndicator);
            #endregion

            #region Conversation window
            Log.WriteLine("\tCreating conversation window");
            convoWindow = new ConvoWindow(GUI.DefaultFont, GUI.DefaultFont.DefaultSize, nameplateFont, Content.LoadTexture("widgets\\nameplate"));
            // The conversation window is built with the nameplate font and texture and starts
            // hidden.
            convoWindow.Hide(false);
            #endregion

            #region In-game menu
            Log.WriteLine("\tCreating ingame menu");
            // The in-game menu is anchored at the horizontal centre; its Y is set after adding,
            // once its Height can be read.
            int centerWidth = Width / 2;
            mainMenu = new IngameMenu(centerWidth, 0, menuFont);
            GUI.Add(mainMenu);
            mainMenu.SetY((Height - mainMenu.Height) / 2);
            mainMenu.Options.OnClick += Options_OnClick;
            mainMenu.Quit.OnClick += Quit_OnClick;
            mainMenu.NewGame.OnClick += NewGame_OnClick;
            mainMenu.Continue.OnClick += Continue_OnClick;
            mainMenu.ExitToTitle.OnClick += ExitToTitle_OnClick;
            mainMenu.Statistics.OnClick += Statistics_OnClick;
            #endregion

            #region Options menu
            Log.WriteLine("\tAdding options menu");
            // Options.Menu is an existing instance owned by Options, added here, hidden, centred,
            // and wired so hiding it runs Menu_OnHide.
            GUI.Add(Options.Menu);
            Options.Menu.Hide(false);
            Options.Menu.SetPosition((Width - Options.Menu.Width) / 2, (Height - Options.Menu.Height) / 2);
            Options.Menu.OnHide += Menu_OnHide;
            #endregion

            #region Buttons
            // The on-screen buttons were created near the top, but their handlers are attached
            // only here.
            menuButtons.StatsButton.OnClick += StatsButton_OnClick;
            menuButtons.FormsButton.OnClick += FormsButton_OnClick;
            menuButtons.ItemsButton.OnClick += ItemsButton_OnClick;
            menuButtons.RestButton.OnClick += RestButton_OnClick;
            menuButtons.ItemLabelsButton.OnClick += ItemLabelsButton_OnClick;
            #endregion
            #endregion

            // GameLog is cleared before the welcome line, so earlier messages are dropped.
            GameLog.Clear();
            GameLog.Write("Welcome to MidBoss!");

            // Runs after every widget has been added, so the loaded XML is applied to the finished
            // widget set.
            LoadGui();
        }

        /// <summary>
        /// Closing the options menu returns to the in-game menu, persists the options and rebinds
        /// keys so changed bindings take effect; cancel is left untouched, so the hide proceeds.
        /// </summary>
        void Menu_OnHide(Widget source, ref bool cancel)
        {
            mainMenu.Show();
            Options.Save();
            RebindKeys();
        }

        /// <summary>
        /// Closing the statistics view returns to the in-game menu without cancelling the hide.
        /// </summary>
        void StatsView_OnHide(Widget source, ref bool cancel)
        {
            mainMenu.Show();
        }

        /// <summary>
        /// Each on-screen button handler acts only when the source is an OnscreenButton; any other
        /// source is ignored.
        /// </summary>
        void RestButton_OnClick(Widget source)
        {
            OnscreenButton button = source as OnscreenButton;
            if (button != null)
            {
                Rest();
            }
        }

        /// <summary>
        /// Toggles item labels only when clicked through an OnscreenButton.
        /// </summary>
        void ItemLabelsButton_OnClick(Widget source)
        {
            OnscreenButton button = source as OnscreenButton;
            if (button != null)
            {
                ToggleItemLabels();
            }
        }

        /// <summary>
        /// Opens the equip window only when clicked through an OnscreenButton.
        /// </summary>
        void ItemsButton_OnClick(Widget source)
        {
            OnscreenButton button = source as OnscreenButton;
            if (button != null)
            {
                ShowEquipWindow(false);
            }
        }

        /// <summary>
        /// Opens the forms window only when clicked through an OnscreenButton.
        /// </summary>
        void FormsButton_OnClick(Widget source)
        {
            OnscreenButton button = source as OnscreenButton;
            if (button != null)
            {
                ShowFormsWindow(false);
            }
        }

        /// <summary>
        /// Opens the status window only when clicked through an OnscreenButton.
        /// </summary>
        void StatsButton_OnClick(Widget source)
        {
            OnscreenButton button = source as OnscreenButton;
            if (button != null)
            {
                ShowStatusWindow(false);
            }
        }
        
        /// <summary>
        /// Targeting always starts. When the ability comes from an item while the equip window is
        /// open, the next mouse click is also discarded and hideEquipWindow is set first.
        /// </summary>
        void ActivateAbility(Ability ability, IAbilityOwner owner)
        {
            if (owner.IsItem && equipWindow.Visible)
            {
                inputHandler.Mouse.DiscardNextClick = true;
                hideEquipWindow = true;
            }
            StartTargeting(ability, owner);
        }

        /// <summary>
        /// The optional source parameter lets this serve both as the log's OnDrop handler and as a
        /// direct call; it serializes the whole GUI to guiFile.
        /// </summary>
        void SaveGui(Widget source = null)
        {
            Galsavel.Framework.Xml.XmlFile.SaveToFile(guiFile, GUI.ToXml(), (string)null, true, true);
        }

        /// <summary>
        /// Counterpart of SaveGui, reading guiFile back into the GUI.
        /// </summary>
        void LoadGui()
        {
            Log.WriteLine("Loading GUI from xml");
            GUI.FromXml(Galsavel.Framework.Xml.XmlFile.LoadFromFile(guiFile, true));
        }

        /// <summary>
        /// Replaces this game mode with a new title screen through the manager.
        /// </summary>
        void ExitToTitle_OnClick(Widget source)
        {
            Log.WriteLine("Exiting to title");
            manager.SwitchMode(new Titlescreen(manager));
        }

        /// <summary>
        /// Continue only hides the in-game menu.
        /// </summary>
        void Continue_OnClick(Widget source)
        {
            mainMenu.Hide(false);
        }

        void Quit_OnClick(Widget source)
        {
            Log.WriteLine("Quitting");
            manager.Quit();
        }

        /// <summary>
        /// Starts over by switching to a fresh MainGame built with null and default arguments.
        /// </summary>
        void NewGame_OnClick(Widget source)
        {
            Log.WriteLine("Starting new game");
            manager.SwitchMode(new MainGame(manager, null, null, null, null, null, false, 0));
        }

        /// <summary>
        /// Shows the options menu and reloads its values before hiding the in-game menu;
        /// Menu_OnHide shows the in-game menu again.
        /// </summary>
        void Options_OnClick(Widget source)
        {
            Options.Menu.Show();
            Options.Load();
            mainMenu.Hide();
        }

        /// <summary>
        /// Shows statistics and hides the in-game menu; StatsView_OnHide reverses this.
        /// </summary>
        void Statistics_OnClick(Widget source)
        {
            statisticsView.Show();
            mainMenu.Hide();
        }
	}
}
