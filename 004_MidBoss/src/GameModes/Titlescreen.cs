/*
 * Runs the title screen: it draws an animated logo over mist, shows the main menu after any key,
 * and routes each menu choice either to a sub-window or to the start of a game. Start builds every
 * widget and wires its click and hide events, so hiding a window usually brings back the menu it
 * came from. Cancel walks the open windows in a fixed priority order when Escape is pressed. Every
 * game start goes through StartGame, which picks settings, may ask about overwriting the save and
 * about grave goods, and then switches the manager to MainGame. Rendering and most display
 * properties delegate to the Manager's render targets, scaler, filters and gamma.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Time;
using Galsavel.Framework.Easing;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using MidBoss.Convo;
using MidBoss.Events;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Graphics.DeathCard;
using MidBoss.Items;
using MidBoss.PC;
using MidBoss.Steam;
using TextureFontLib;
namespace MidBoss.GameModes {
	/// <summary>
	/// Main menu game mode.
	/// </summary>
	public class Titlescreen : SteppedGameMode, IMidBossGameMode {
		/// <summary>
		/// Reused for the scaled blit, the unscaled blit and the version text in Draw.
		/// </summary>
		SpriteBatch spriteBatch;

		SourceTexture logo;
		SourceTexture head;

		TitlescreenMenu mainMenu;

		NewGameMenu newGameMenu;
		SourceTexture title;
		Font menuFont;

		/// <summary>
		/// Vertical offset of the logo, driven by the bounce ease scheduled in Start and passed to
		/// the mist renderer each frame.
		/// </summary>
		float logoY;
		/// <summary>
		/// Cancel quits from the main menu only when this is exactly 0.
		/// </summary>
		float headAlpha = 1f;
		Point mousePos;
		ControlStyle controlStyle;
		/// <summary>
		/// Set through LoadException before Start; Start turns it into an on-screen message once
		/// and then clears it.
		/// </summary>
		Exception loadException;
		FrameWidget exceptionWidget;
		SpriteFont fpsFont;

		StatisticsView statisticsView;
		DeathCardsWindow deathCards;
		CardImportDialog cardImport;
		GraveGoodsWindow graveGoodsWindow;
		List<BrandWidget> socialWidgets;
		GameLengthPrompt gameLengthPrompt;
		EventsWindow events;

		Mist mist;

		/// <summary>
		/// Becomes true the first time the any-key callback shows the main menu; until then
		/// ProcessCards leaves incoming cards queued.
		/// </summary>
		bool mainMenuShown = false;

		/// <summary>
		/// The filename of the card to load when the game starts
		/// </summary>
		public string CardFile = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="manager">Parent manager.</param>
		public Titlescreen(GameManager manager) : base(TimeSpan.FromTicks(TimeSpan.FromSeconds(1.0).Ticks / 60L), manager) {
			// The fixed step handed to the base constructor is one sixtieth of a second:
			// 10,000,000 ticks per second divided by 60 with integer division gives 166,666 ticks.
			Log.WriteLine("Creating Titlescreen instance");
			spriteBatch = new SpriteBatch(GraphicsDevice);
			// Screenshots from this mode go to a MidBoss subfolder of the engine's screenshot
			// path.
			screenshotName = Path.Combine(Engine.GetScreenshotPath(), "MidBoss");
		}

		public void ProcessCards(Queue<SourceTexture> queue) {
			// Store up on temporary cards, we don't want to deal
			// with overlapping dialogs
			if(mainMenuShown) {
				// Only the most recent card gets an import dialog; the others are discarded when
				// the queue is cleared.
				var card = queue.Last();
				queue.Clear();
				cardImport = new CardImportDialog(card, false);
				Engine.GUI.Add(cardImport);
				cardImport.ShowDialog(false);
				cardImport.OnConfirm += cardImport_OnConfirm;
				cardImport.OnHide += cardImport_OnHide;
			}
		}

		/// <summary>
		/// Removes the dialog from the GUI when it hides and drops the reference, so a later card
		/// can open a new one.
		/// </summary>
		void cardImport_OnHide(Widget source, ref bool cancel) {
			Engine.GUI.Remove(source, true);
			cardImport = null;
		}

		void cardImport_OnConfirm(CardImportDialog obj) {
			// Calls Cancel until the main menu is visible, closing whatever windows are stacked
			// above it, so the death cards window opens from a known state.
			while(!mainMenu.Visible) { Cancel(); }
			string name, randomID; DateTime timeStamp;
			DeathCardsWindow.GetNameDateTime("noname", obj.Card, out name, out timeStamp, out randomID);
			// The filename comes from the card's name and its timestamp converted to UTC;
			// FileMode.Create overwrites an existing file with the same name.
			string filename = DeathCardMode.GetCardFilename(name, timeStamp.ToUniversalTime());
			string path = Path.Combine(Engine.GetCardsPath(), filename);
			using(FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
				obj.Card.Texture.SaveAsPng(stream, obj.Card.Texture.Width, obj.Card.Texture.Height);
			}
			// The PNG is written before FinishLoadingCards and ShowCard run, so ShowCard receives
			// a path that already exists on disk.
			deathCards.Show();
			mainMenu.Hide();
			deathCards.FinishLoadingCards();
			deathCards.ShowCard(path);
		}

		/// <summary>
		/// Binds keys.
		/// </summary>
		public override void BindKeys() {
			base.BindKeys();
			Log.WriteLine("Binding titlescreen keys");
			// Escape goes through the parameterless Cancel, which closes the topmost open window.
			inputHandler.Bind(Keys.Escape, 0, KeyboardEvent.Pressed, Cancel);
			// Override copy command
			inputHandler.Bind(Keys.C, 0, KeyboardEvent.Pressed, (_TimeSpan, inp, info, type) => { GUI.TextInput.Insert((char) 3); }, false, true);
		}

		/// <summary>
		/// Loads content.
		/// </summary>
		/// <param name="totalGameTime">Total game time.</param>
		public override void LoadContent(TimeSpan totalGameTime) {
			base.LoadContent(totalGameTime);
			Log.WriteLine("Loading titlescreen content");
			Resources.AddSound("sound_ui_drag", Content.LoadSound(Path.Combine("sounds", "ui_drag")));
			Resources.AddSound("sound_ui_drop", Content.LoadSound(Path.Combine("sounds", "ui_drop")));
			Resources.AddSound("sound_ui_click", Content.LoadSound(Path.Combine("sounds", "ui_click")));
			fpsFont = Content.Load<SpriteFont>("FPSfont");
			head = Content.LoadTexture(@"misc/head");
			logo = Content.LoadTexture(@"misc/logo");
			title = Content.LoadTexture(@"misc/title");
			menuFont = Resources.LoadFont("Menu Font", "menufont");
			Resources.LoadFont("Bind Font", "bindfont");
			Resources.LoadFont("Fixedsys", "fixedsys");
			Font mbc = Resources.LoadFont("MidBoss Classic", "midbossclassic");
			// Fix bug in original MidBoss Classic font
			if(!Engine.MBCFontFixed) {
				Engine.MBCFontFixed = true;
				TextureFontInfo info = mbc.GetFont().FontInfo;
				// Iterates over a ToList copy, because writing to info.Glyphs while enumerating
				// the dictionary itself would throw. Each glyph's Advance drops by 1 and the glyph
				// is written back under the same key.
				foreach(var pair in info.Glyphs.ToList()) {
					var ch = pair.Key;
					var glyph = pair.Value;
					glyph.Advance -= 1;
					info.Glyphs[ch] = glyph;
				}
			}
			// The mist is drawn first in every Draw call and also receives the logo, title and
			// logoY.
			mist = new Mist(Content, this);
		}

		/// <summary>
		/// Unloads content.
		/// </summary>
		public override void UnloadContent() {
			base.UnloadContent();
			Log.WriteLine("Unloading titlescreen content");
		}

		/// <summary>
		/// Lays the four brand widgets out as a two-by-two grid in the bottom-left corner, 5 pixels
		/// apart. It indexes 0 to 3, so it must run after Start has filled the list. Example:
		/// Height 360, GuiMargin 0 and widgets 16 high put the top row at 360-20-5-32 = 303 and the
		/// bottom row at 360-20-16 = 324, leaving 5 pixels between them.
		/// </summary>
		private void PositionBrandWidgets() {
			socialWidgets[0].SetPosition(20 + Engine.GuiMargin, Height - 20 - Engine.GuiMargin - 5 - socialWidgets[0].Height * 2);
			socialWidgets[1].SetPosition(socialWidgets[0].Right + 5, socialWidgets[0].Y);
			socialWidgets[2].SetPosition(20 + Engine.GuiMargin, Height - 20 - Engine.GuiMargin - socialWidgets[2].Height);
			socialWidgets[3].SetPosition(socialWidgets[2].Right + 5, socialWidgets[2].Y);
		}

		/// <summary>
		/// Starts this game mode.
		/// </summary>
		/// <param name="totalGameTime">Total game time.</param>
		public override void Start(TimeSpan totalGameTime) {
			base.Start(totalGameTime);
			Engine.Player = null;
			Log.WriteLine("");
			Log.WriteLine("Starting titlescreen mode");
			// The GUI is emptied here, so every window below is re-added and re-wired on each
			// Start.
			GUI.Clear(false);

			Log.WriteLine("Creating brand widgets");
			socialWidgets = new List<BrandWidget>();
			Texture2D socialTexture = Content.LoadTexture(Path.Combine("widgets", "social")).Texture;
			// The social texture is split into four equal quadrants in row order; integer division
			// drops an odd last row or column of pixels.
			SourceTexture social1 = new SourceTexture(socialTexture, new Rectangle(0, 0, socialTexture.Width / 2, socialTexture.Height / 2));
			SourceTexture social2 = new SourceTexture(socialTexture, new Rectangle(socialTexture.Width / 2, 0, socialTexture.Width / 2, socialTexture.Height / 2));
			SourceTexture social3 = new SourceTexture(socialTexture, new Rectangle(0, socialTexture.Height / 2, socialTexture.Width / 2, socialTexture.Height / 2));
			SourceTexture social4 = new SourceTexture(socialTexture, new Rectangle(socialTexture.Width / 2, socialTexture.Height / 2, socialTexture.Width / 2, socialTexture.Height / 2));
			BrandWidget widget1 = new BrandWidget(social1, 0, 0, "https://twitter.com/ExampleStudio");
			BrandWidget widget2 = new BrandWidget(social2, 0, 0, "https://studio.example/");
			BrandWidget widget3 = new BrandWidget(social3, 0, 0, "https://studio.example/discord");
			BrandWidget widget4 = new BrandWidget(social4, 0, 0, "http://midboss.wikia.com/wiki/MidBoss_Wiki");
			socialWidgets.Add(widget1);
			socialWidgets.Add(widget2);
			socialWidgets.Add(widget3);
			socialWidgets.Add(widget4);
			GUI.Add(widget1);
			GUI.Add(widget2);
			GUI.Add(widget3);
			GUI.Add(widget4);
			PositionBrandWidgets();

			Log.WriteLine("Creating main menu");
			// Both menus sit at 2.5% of the width plus the GUI margin, and a third of the way down
			// the free height. For example, width 640 gives x = 16 plus the margin, and height 360
			// with a 240-high menu gives y = 40.
			mainMenu = new TitlescreenMenu(Calc.Round(0.025f * Width) + Engine.GuiMargin, 0, menuFont);
			GUI.Add(mainMenu);

			mainMenu.Options.OnClick += Options_OnClick;
			mainMenu.Quit.OnClick += Quit_OnClick;
			mainMenu.NewGame.OnClick += NewGame_OnClick;
			mainMenu.Continue.OnClick += Continue_OnClick;
			mainMenu.Statistics.OnClick += Statistics_OnClick;
			mainMenu.DeathCards.OnClick += DeathCards_OnClick;
			// The events button can be null, so its handler is wired only when it exists.
			if(mainMenu.Events != null) {
				mainMenu.Events.OnClick += Events_OnClick;
			}
			
			mainMenu.Credits.OnClick += Credits_OnClick;
			mainMenu.SetY((Height - mainMenu.Height) / 3);

			Log.WriteLine("Adding new game menu");
			newGameMenu = new NewGameMenu(Calc.Round(0.025f * Width) + Engine.GuiMargin, 0, menuFont);
			GUI.Add(newGameMenu);
			// The new game menu starts hidden and appears only through NewGame_OnClick or when a
			// child window returns to it.
			newGameMenu.Hide(false);
			newGameMenu.SetY((Height - newGameMenu.Height) / 3);
			newGameMenu.OnHide += NewGameMenu_OnHide;
			newGameMenu.Hardcore.OnClick += Hardcore_OnClick;
			newGameMenu.OneUP.OnClick += OneUP_OnClick;
			newGameMenu.Narrative.OnClick += Narrative_OnClick;
			newGameMenu.Custom.OnClick += CustomGame_OnClick;
			newGameMenu.Back.OnClick += Back_OnClick;

			Log.WriteLine("Adding custom game menu");
			// The custom game window is created only when GameSettings holds none, so later
			// Titlescreen instances reuse it; this is why Stop detaches this instance's handlers
			// from it.
			if(GameSettings.CustomGameWindow == null) {
				GameSettings.CustomGameWindow = new CustomGameWindow(Content, GUI.DefaultFont, GUI.DefaultFont.DefaultSize);
			}
			GUI.Add(GameSettings.CustomGameWindow);
			GameSettings.CustomGameWindow.Hide(false);
			GameSettings.CustomGameWindow.SetPosition((Width - GameSettings.CustomGameWindow.Width) / 2, (Height - GameSettings.CustomGameWindow.Height) / 2);

			Log.WriteLine("Adding statistics view");
			statisticsView = new StatisticsView(false, Content, GUI.DefaultFont);
			GUI.Add(statisticsView);
			statisticsView.Hide(false);
			statisticsView.SetPosition((Width - statisticsView.Width) / 2, (Height - statisticsView.Height) / 2);

			Log.WriteLine("Adding death cards window");
			deathCards = new DeathCardsWindow(Content);
			GUI.Add(deathCards);
			deathCards.Hide(false);
			deathCards.SetPosition((Width - deathCards.Width) / 2, (Height - deathCards.Height) / 2);

			deathCards.OnReplay += deathCards_OnReplay;

			Log.WriteLine("Adding options menu");
			GUI.Add(Options.Menu);
			Options.Menu.Hide(false);
			Options.Menu.SetPosition((Width - Options.Menu.Width) / 2, (Height - Options.Menu.Height) / 2);

			Log.WriteLine("Setting keybind callback");
			// When a card file was passed in, no any-key callback is set, so no key press shows
			// the main menu and the death cards window opens directly further down.
			if(CardFile == null) {
				inputHandler.AnyKey(ShowMenu);
			}

			// After a two-second unscaled delay, a one-second bounce ease starts and copies its
			// modifier into logoY on every tick. Unscaled timing keeps the animation independent
			// of any game-time scaling.
			Timing.Add(new Duration(TimeSpan.FromSeconds(2), null,  null, dur => {
				if(dur.Ended) {
					Timing.Add(new Duration(TimeSpan.FromSeconds(1), new BounceEase(3, 5), null, d => {
						logoY = d.Modifier;
					}), TimingType.Unscaled);
				}
			}), TimingType.Unscaled);

			((Manager) (Object) Manager).MusicEngine.PlayTitleMusic();

			// The handlers on Options.Menu and the custom game window are the ones Stop removes
			// again.
			Options.Menu.OnHide += Menu_OnHide;
			GameSettings.CustomGameWindow.OnHide += CustomGame_OnHide;
			GameSettings.CustomGameWindow.StartButton.OnClick += StartCustomGame;
			statisticsView.OnHide += StatisticsView_OnHide;
			deathCards.OnHide += DeathCards_OnHide;

			// Display err message if save cannot be loaded
			if(loadException != null) {
				string message = "The current save file cannot be loaded. A warning has been added to 'run.log', if this problem persists please contact Example Studio about the problem at support@studio.example.\n\n" + loadException.GetType().Name + ": " + loadException.Message;
				if(loadException.InnerException != null) {
					message += "\nInnerException: " + loadException.InnerException.GetType().Name + ": " + loadException.InnerException.Message;
				}
				// The message wraps at half the screen width. The label sits 8 pixels inside a
				// frame 16 pixels larger in each dimension, so a 300 by 100 label gets a 316 by
				// 116 frame.
				Point dimensions = GUI.DefaultFont.CalcDimensions(message, GUI.DefaultFont.DefaultSize, false, false, Width / 2);
				var errMessage = new Label(
					message, GUI.DefaultFont, GUI.DefaultFont.DefaultSize, 0, 0,
					dimensions.X, dimensions.Y, Padding.Zero, false, false, false, false, false
				);
				errMessage.WordWrap = true;
				errMessage.SetPosition(new Point(8, 8));
				exceptionWidget = new FrameWidget(
					Color.Black,
					(Width - errMessage.Width) / 2,
					(Height - errMessage.Height) / 2,
					errMessage.Width + 16, errMessage.Height + 16,
					0.85f
				);
				exceptionWidget.AddChild(errMessage);
				GUI.Add(exceptionWidget);
				// Clearing the exception limits the message to this Start; ShowMenu hides it once
				// a key is pressed.
				loadException = null;
			}

			// With a card file, the death cards window finishes loading its cards and then opens
			// that card.
			if(CardFile != null) {
				deathCards.Show();
				deathCards.FinishLoadingCards();
				deathCards.ShowCard(CardFile);
			}

			Log.WriteLine("Prepping conversation system");
			var convoWindow = new ConvoWindow(GUI.DefaultFont, GUI.DefaultFont.DefaultSize, Resources.LoadFont("Nameplate Font", "nameplatefont"), Content.LoadTexture(@"widgets\nameplate"));
			convoWindow.Hide(false);
			// The conversation system receives this mode's input handler and a callback that calls
			// TakeScreenshot.
			Conversation.Init(null, inputHandler, Manager as Manager, () => { TakeScreenshot(); }, convoWindow);
		}

		private void Hardcore_OnClick(Widget source) {
			StartNewStyleGame(GameStyle.Hardcore);
		}

		void OneUP_OnClick(Widget source) {
			StartNewStyleGame(GameStyle.OneUP);
		}

		void Narrative_OnClick(Widget source) {
			StartNewStyleGame(GameStyle.Narrative);
		}

		/// <summary>
		/// Adds the length prompt before hiding the new game menu, so NewGameMenu_OnHide finds the
		/// prompt in the GUI and keeps the main menu hidden. The chosen length is OR-ed into the
		/// style flags, and cancelling the prompt brings back the new game menu.
		/// </summary>
		private void StartNewStyleGame(GameStyle style) {
			gameLengthPrompt = new GameLengthPrompt();
			GUI.Add(gameLengthPrompt);
			gameLengthPrompt.Show();
			newGameMenu.Hide();
			gameLengthPrompt.OnCancel += s => { newGameMenu.Show(); };
			gameLengthPrompt.OnChoice += len => {
				StartGame(style | len);
			};
		}

		private void Back_OnClick(Widget source) {
			Cancel();
		}

		/// <summary>
		/// Starts a custom game from a death card's stored settings and items. Because equipment
		/// and inventory are passed on, StartGame can skip the grave goods step, though the
		/// overwrite prompt can still appear when a save exists. The loop then calls
		/// deathCards.Cancel until it returns false, before the window and the main menu are
		/// hidden.
		/// </summary>
		void deathCards_OnReplay(GameSettings settings, Equipment equipment, Inventory inventory, List<IItem> upgrades, List<Form> forms, bool newGamePlus, int ngPlusBoost) {
			Log.WriteLine("Starting death card replay");
			StartGame(GameStyle.Custom, null, settings, equipment, inventory, upgrades, forms, newGamePlus, false, false, ngPlusBoost);
			while(deathCards.Cancel()) { }
			deathCards.Hide(false);
			mainMenu.Hide(false);
		}

		private void StartCustomGame(Widget source) {
			Log.WriteLine("Starting new game (Custom)");
			GameSettings.CustomGameWindow.SetFocus();
			StartGame(GameStyle.Custom, customSettings: GameSettings.CustomGameWindow.Settings);
			GameSettings.CustomGameWindow.Hide();
			newGameMenu.Hide();
			mainMenu.Hide();
		}

		/// <summary>
		/// Must be called by parent manager when the resolution changes.
		/// </summary>
		public override void ResolutionChanged() {
			base.ResolutionChanged();
			RepositionGUI();
		}

		/// <summary>
		/// Recomputes every position from the current Width and Height. The death cards window is
		/// re-initialised before it is centred, so centring uses the size it has after Initialize.
		/// </summary>
		private void RepositionGUI() {
			mainMenu.SetPosition(Calc.Round(0.025f * Width), (Height - mainMenu.Height) / 3);
			
			newGameMenu.SetPosition(Calc.Round(0.025f * Width), (Height - newGameMenu.Height) / 3);
			Options.Menu.SetPosition((Width - Options.Menu.Width) / 2, (Height - Options.Menu.Height) / 2);
			GameSettings.CustomGameWindow.SetPosition((Width - GameSettings.CustomGameWindow.Width) / 2, (Height - GameSettings.CustomGameWindow.Height) / 2);
			statisticsView.SetPosition((Width - statisticsView.Width) / 2, (Height - statisticsView.Height) / 2);
			deathCards.Initialize();
			deathCards.SetPosition((Width - deathCards.Width) / 2, (Height - deathCards.Height) / 2);

			PositionBrandWidgets();
		}

		/// <summary>
		/// Stops this game mode.
		/// </summary>
		public override void Stop() {
			// Options.Menu and the custom game window are not created by this mode, so their
			// handlers are detached here; otherwise a stopped Titlescreen would still react to
			// their events.
			if(Options.Menu != null) {
				Log.WriteLine("Removing options menu event handler");
				Options.Menu.OnHide -= Menu_OnHide;
			}
			if(GameSettings.CustomGameWindow != null) {
				Log.WriteLine("Removing custom game menu event handler");
				GameSettings.CustomGameWindow.OnHide -= CustomGame_OnHide;
				GameSettings.CustomGameWindow.StartButton.OnClick -= StartCustomGame;
			}
			base.Stop();
		}

		/// <summary>
		/// Called when options menu is closed.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="cancel">Set to true to cancel.</param>
		private void Menu_OnHide(Widget source, ref bool cancel) {
			// Closing options brings back the main menu and saves the options.
			mainMenu.Show();
			Options.Save();
		}

		/// <summary>
		/// Called when custom game menu is closed.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="cancel">Set to true to cancel.</param>
		private void CustomGame_OnHide(Widget source, ref bool cancel) {
			newGameMenu.Show();
		}

		/// <summary>
		/// Called when statistics view is closed.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="cancel">Set to true to cancel.</param>
		private void StatisticsView_OnHide(Widget source, ref bool cancel) {
			mainMenu.Show();
		}

		/// <summary>
		/// Called when new game menu is closed.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="cancel">Set to true to cancel.</param>
		private void NewGameMenu_OnHide(Widget source, ref bool cancel) {
			// While the length prompt is in the GUI, the new game menu was hidden only to make
			// room for it, so the main menu stays hidden.
			if(gameLengthPrompt == null || !GUI.Widgets.Contains(gameLengthPrompt)) {
				mainMenu.Show();
			}
		}

		/// <summary>
		/// Called when death cards window is closed.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="cancel">Set to true to cancel.</param>
		private void DeathCards_OnHide(Widget source, ref bool cancel) {
			mainMenu.Show();
			// Temporary card-sharing files are cleared each time the death cards window closes.
			CardShare.ClearTemporaryFiles();
		}

		#region Titlescreen Menu

		/// <summary>
		/// Called when continue button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Continue_OnClick(Widget source) {
			// With no save.zip in the save folder, the game continues only if GetCandidates
			// returns more than one name; otherwise the click does nothing. Passing save.zip as
			// the save skips the overwrite prompt, and grave goods are disabled.
			const string defaultSaveFilename = "save.zip";
			if(!File.Exists(Path.Combine(Engine.GetSavePath(false), defaultSaveFilename))) {
				var allowedSaveFilenames = Environments.SaveFile.GetCandidates(defaultSaveFilename);
				if(allowedSaveFilenames.Count <= 1) { return; }
			}
			Log.WriteLine("Continuing game");
			StartGame(GameStyle.Default, "save.zip", graveGoodsDisabled: true);
		}

		/// <summary>
		/// Called when new game button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void NewGame_OnClick(Widget source) {
			mainMenu.Hide();
			newGameMenu.Show();
		}

		/// <summary>
		/// Starts the regular default game.
		/// </summary>
		private void StartDefaultGame() {
			Log.WriteLine("Starting new game");
			StartGame(GameStyle.Default);
		}

		/// <summary>
		/// Called when quick play button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void QuickPlay_OnClick(Widget source) {
			Log.WriteLine("Starting new game (QuickPlay)");
			StartGame(GameStyle.QuickPlay);
		}

		/// <summary>
		/// Called when custom game button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void CustomGame_OnClick(Widget source) {
			GameSettings.CustomGameWindow.Show();
			newGameMenu.Hide();
			mainMenu.Hide();
		}

		/// <summary>
		/// Called when statistics button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Statistics_OnClick(Widget source) {
			statisticsView.Show();
			mainMenu.Hide();
		}

		/// <summary>
		/// Called when the events button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Events_OnClick(Widget source) {
			ShowEvents();
			mainMenu.Hide();
		}

		/// <summary>
		/// Called when death card titlescreen button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void DeathCards_OnClick(Widget source) {
			deathCards.Show();
			mainMenu.Hide();
		}

		/// <summary>
		/// Called when credits button is clicked.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Credits_OnClick(Widget source) {
			// A new Titlescreen is handed to Credits, so the credits return to a freshly built
			// title screen.
			manager.SwitchMode(new Credits(manager, new Titlescreen(manager), false));
			Engine.Music.StopAll();
		}

		#endregion

		#region Events

		/// <summary>
		/// The events window is created and wired only on first use; later calls reuse it.
		/// </summary>
		private void ShowEvents() {
			if(events == null) {
				events = new EventsWindow(Content);
				GUI.Add(events);
				events.Hide(false);
				events.OnHide += events_OnHide;
			}
			mainMenu.Hide();
			events.Show(false);
		}

		private void events_OnHide(Widget source, ref bool cancel) {
			mainMenu.Show();
		}

		#endregion

		#region Game starters

		/// <summary>
		/// Starts a game.
		/// </summary>
		/// <param name="style">Game style.</param>
		/// <param name="save">Save name.</param>
		/// <param name="customSettings">Custom settings.</param>
		private void StartGame(GameStyle style, string save = null, GameSettings customSettings = null, Equipment equipment = null, Inventory inventory = null, List<IItem> upgrades = null, List<Form> forms = null, bool newGamePlus = false, bool graveGoodsDisabled = false, bool overwriteSave = false, int ngPlusBoost = 0) {
			Log.WriteLine("Starting game");
			// Default, QuickPlay and Event use fixed presets, and Custom uses customSettings as
			// given. Any other value, such as a style combined with a game length, is passed to
			// GameSettings.CreateSettings.
			switch(style) {
				case GameStyle.Default:
					Engine.Settings = GameSettings.Default;
					break;

				case GameStyle.QuickPlay:
					Engine.Settings = GameSettings.QuickPlay;
					break;

				case GameStyle.Event:
					Engine.Settings = GameSettings.Event;
					break;

				case GameStyle.Custom:
					Engine.Settings = customSettings;
					break;

				case GameStyle.Default | GameStyle.QuickPlay:
				default:
					Engine.Settings = GameSettings.CreateSettings(style);
					break;
			}
			// commit performs the mode switch; grave goods chosen by the player take precedence
			// over the inventory passed in, through the ?? operator.
			Action<Inventory> commit = (graveGoodsInventory) => {
				Log.WriteLine("Switching to MainGame mode");
				manager.SwitchMode(new MainGame(manager, save, equipment, graveGoodsInventory ?? inventory, upgrades, forms, newGamePlus, ngPlusBoost));
				Engine.Music.StopAll();
			};
			// If no save is given but one exists, prompt
			// the player about overwriting it
			if(save == null && File.Exists(Path.Combine(Engine.GetSavePath(false), "save.zip")) && !overwriteSave) {
				var dialog = new OverwriteDialog(Content);
				dialog.OnConfirm += () => {
					StartGame(style, save, customSettings, equipment, inventory, upgrades, forms, newGamePlus, graveGoodsDisabled, true, ngPlusBoost);
				};
				dialog.OnCancel += () => {
					if(!mainMenu.Visible) {
						mainMenu.Show();
					}
				};
				Engine.GUI.Add(dialog);
				dialog.ShowDialog(true);
			}
			// No grave goods needed
			else if(inventory != null || equipment != null || graveGoodsDisabled) {
				commit(null);
			}
			// Load cards for grave goods
			else {
				// Otherwise the cards are loaded through a coroutine, and the grave goods prompt
				// appears only when at least one card has GraveGoodsCharge set.
				DeathCardsWindow.LoadCardsCoroutine(true, cards => {
					if(cards.Any(card => card.GraveGoodsCharge)) {
						PromptGraveGoods(commit, cards);
					}
					else {
						commit(null);
					}
				});
			}
		}

		/// <summary>
		/// Asks the player whether to take grave goods into the new game.
		/// </summary>
		/// <param name="startGame">Starts the game with the chosen inventory.</param>
		/// <param name="cards">Loaded death cards.</param>
		private void PromptGraveGoods(Action<Inventory> startGame, List<CardInfo> cards) {
			// Declining starts the game without grave goods, and accepting opens the selection
			// window; the main menu is hidden while the dialog is up.
			var dialog = new GraveGoodsDialog(Content);
			dialog.OnCancel += () => {
				startGame(null);
			};
			dialog.OnConfirm += () => {
				SelectGraveGoods(startGame, cards);
			};
			GUI.Add(dialog);
			mainMenu.Hide();
			dialog.ShowDialog(true);
		}

		/// <summary>
		/// Shows the grave goods selection window.
		/// </summary>
		/// <param name="startGame">Starts the game with the chosen inventory.</param>
		/// <param name="cards">Loaded death cards.</param>
		private void SelectGraveGoods(Action<Inventory> startGame, List<CardInfo> cards) {
			var window = new GraveGoodsWindow(Content, cards);
			// Kept in a field so that Cancel can find and close it.
			graveGoodsWindow = window;
			GUI.Add(window);
			window.SetPosition((GUI.ScreenWidth - window.Width) / 2, (GUI.ScreenHeight - window.Height) / 2);
			window.Hide(false);
			window.Show();
			window.OnAccept += inv => {
				// An accepted inventory with at least six non-null items unlocks the full house
				// achievement before the game starts. Cancelling only brings back the main menu,
				// so no game starts.
				if(inv != null && inv.Where(item => item != null).Count() >= 6) {
					Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_FULL_HOUSE]);
				}
				startGame(inv);
			};
			window.OnCancel += () => {
				mainMenu.Show();
			};
		}

		#endregion

		private void Cancel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType) {
			Cancel();
		}

		/// <summary>
		/// Cancels current action (i.e. Escape key).
		/// </summary>
		private void Cancel() {
			// Escape is handled by checking open windows in priority order and acting on the first
			// match. The order is: a dialog window, a prompt, the game length prompt, the grave
			// goods window, options (unless it is confirming changes), the custom game window,
			// statistics, the new game menu, death cards, quitting from the main menu, and finally
			// the events window.
			if(GUI.TryCloseDialogWindow()) {
				// After a dialog closes, the main menu returns only if neither the death cards
				// window nor options is still open underneath.
				if(!deathCards.Visible && !Options.Menu.Visible) {
					mainMenu.Show();
				}
			}
			else if(GUI.GetPrompt() is IPrompt prompt) {
				prompt.Cancel();
				if(!deathCards.Visible && (graveGoodsWindow == null || !graveGoodsWindow.Visible) && !Options.Menu.Visible) {
					mainMenu.Show();
				}
			}
			else if(gameLengthPrompt != null && gameLengthPrompt.Visible && GUI.Widgets.Contains(gameLengthPrompt)) {
				gameLengthPrompt.Cancel();
			}
			else if(graveGoodsWindow != null && graveGoodsWindow.Visible) {
				graveGoodsWindow.Cancel();
				mainMenu.Show();
			}
			else if(Options.Menu.Visible && !Options.Menu.ConfirmingChanges) {
				mainMenu.Show();
				Options.Menu.Hide();
				Options.Save();
			}
			else if(GameSettings.CustomGameWindow.Visible) {
				newGameMenu.Show();
				GameSettings.CustomGameWindow.Hide();
			}
			else if(statisticsView.Visible) {
				mainMenu.Show();
				statisticsView.Hide();
			}
			else if(newGameMenu.Visible) {
				mainMenu.Show();
				newGameMenu.Hide();
			}
			else if(deathCards.Visible && !deathCards.Cancel()) {
				mainMenu.Show();
				deathCards.Hide();
			}
			else if(mainMenu.Visible && headAlpha == 0f) {
				Quit_OnClick(null);
			}
			else if(events != null && events.Visible) {
				events.Hide(false);
			}
		}

		/// <summary>
		/// Quit game.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Quit_OnClick(Widget source) {
			Quit();
		}

		/// <summary>
		/// Go to the options menu.
		/// </summary>
		/// <param name="source">Source.</param>
		private void Options_OnClick(Widget source) {
			ShowOptions();
		}

		/// <summary>
		/// An optional tab name selects that options tab before the menu opens; Options.Load runs
		/// after Show.
		/// </summary>
		private void ShowOptions(string tab = null) {
			if(tab != null) {
				Options.Menu.SelectTab(tab);
			}
			Options.Menu.Show();
			Options.Load();
			mainMenu.Hide();
		}

		/// <summary>
		/// Any-key callback set in Start. Setting mainMenuShown lets ProcessCards handle queued
		/// cards from now on. The follow-up chain runs the experience prompt when enabled, whose
		/// close leads to the change log check, whose close leads to the events check.
		/// </summary>
		private void ShowMenu(TimeSpan totalGameTime, ButtonOrKey input) {
			if(exceptionWidget != null) {
				exceptionWidget.Hide();
			}
			mainMenu.Show();
			mainMenuShown = true;
			if(Engine.ShowExperiencePrompt) {
				ShowExperiencePrompt();
			}
			else {
				ShowChangeLogMessage();
			}
		}

		/// <summary>
		/// Shows the update dialog when the version stored in the hidden Current version option is
		/// lower than Engine.Version; a missing or unparsable value counts as VersionInfo.Zero. The
		/// new version is saved before the dialog appears, so it shows once per version. Without an
		/// options file the method returns at once, skipping the events check too.
		/// </summary>
		private void ShowChangeLogMessage() {
			if(Engine.NoOptionsFileFound) {
				return;
			}
			bool shown = false;
			try {
				VersionInfo optionVersion = VersionInfo.Zero;
				if(Options.Menu.HiddenOptions.ContainsKey("Current version")) {
					if((Options.Menu.HiddenOptions["Current version"] is GameOption<string> version) && !VersionInfo.TryParse(version.CastedValue, out optionVersion)) {
						optionVersion = VersionInfo.Zero;
					}
				}
				if(optionVersion < Engine.Version) {
					if(Options.Menu.HiddenOptions["Current version"] is GameOption<string> version) {
						version.Value = Engine.Version.ToString();
					}
					Options.Save();
					var dialog = new GameUpdateDialog(Content);
					Engine.GUI.Add(dialog);
					dialog.ShowDialog(true);
					dialog.OnConfirm += () => {
						System.Diagnostics.Process.Start("https://midboss.example/changelog.aspx");
					};
					dialog.OnClose += dialog_OnClose;
					shown = true;
				}
			}
			catch(Exception ex) {
				Log.WriteLine(LogType.Error, "An error occurred while processing the changelog notification window.");
				Log.WriteException(LogType.Error, ex);
			}
			// When no dialog was shown, including after an exception, the close handler is called
			// directly so the events check still happens.
			if(!shown) {
				bool cancel = false;
				dialog_OnClose(null, ref cancel);
			}
		}

		private void dialog_OnClose(Widget source, ref bool cancel) {
			// The events window opens only when at least one special event is notifying.
			if(SpecialEvent.NotifyingEvents.Count() > 0) {
				ShowEvents();
			}
		}

		private void Welcome_OnClose(Widget source, ref bool cancel) {
			ShowExperiencePrompt();
		}

		private void ShowExperiencePrompt() {
			var prompt = new ExperiencePrompt();
			prompt.Center();
			GUI.Add(prompt);
			prompt.ShowDialog(true);
			prompt.OnClose += prompt_OnClose;
		}

		private void prompt_OnClose(Widget source, ref bool cancel) {
			ShowChangeLogMessage();
		}

		private void ShowControlStyle() {
			if(!Engine.ShowOrientationPicker) {
				return;
			}
			controlStyle = new ControlStyle(
				GUI.DefaultFont, GUI.DefaultFont.DefaultSize,
				Content.LoadTexture(@"widgets\controls-wasd-screen"), Content.LoadTexture(@"widgets\controls-qezc-screen"),
				Content.LoadTexture(@"widgets\controls-wasd-world"), Content.LoadTexture(@"widgets\controls-qezc-world"));
			controlStyle.SetPosition((Width - controlStyle.Width) / 2, (Height - controlStyle.Height) / 2);
			controlStyle.Modal = true;
			controlStyle.OnOptions += controlStyle_OnOptions;
			controlStyle.OnChoice += controlStyle_OnChoice;
			controlStyle.Hide(false);
			GUI.Add(controlStyle);
			controlStyle.ShowDialog(true);
			controlStyle.OnClose += controlStyle_OnClose;
		}

		private void controlStyle_OnClose(Widget source, ref bool cancel) {
			ShowChangeLogMessage();
		}

		private void controlStyle_OnChoice(bool screenspace) {
			Options.Menu.SetOption("Show control orientation picker", false);
			Options.Save();
			controlStyle.Close();
			Options.RebindControls(screenspace);
		}

		private void controlStyle_OnOptions() {
			Options.Menu.SetOption("Show control orientation picker", false);
			Options.Save();
			controlStyle.Close();
			ShowOptions("Controls");
		}

		/// <summary>
		/// The logic update.
		/// </summary>
		/// <param name="totalGameTime">Total game time.</param>
		public override void Update(TimeSpan totalGameTime) {
			// Converts the mouse position into GUI coordinates: it subtracts the viewport offset
			// and, when scaled, maps into BaseTarget size. For example, a 1280 by 720 viewport
			// over a 640 by 360 base target turns 400, 300 into 200, 150.
			MouseState state = Microsoft.Xna.Framework.Input.Mouse.GetState().Flip();
			int x = state.X - Viewport.X, y = state.Y - Viewport.Y;
			((Manager) (Object) Manager).MusicEngine.UpdateVolume();
			if(Scaled) {
				x = (int) (x * BaseTarget.Width / (float) Viewport.Width);
				y = (int) (y * BaseTarget.Height / (float) Viewport.Height);
			}
			mousePos = new Point(x, y);
			// Update gui and handle GUI events once
			if(!Scaled) {
				GUI.Update(totalGameTime);
			}
			else {
				// In scaled mode the GUI receives the mouse state with its position set to the
				// converted coordinates.
				GUI.Update(totalGameTime, state.SetPosition(x, y));
			}
			// Handle input
			inputHandler.Keyboard.HandleEvents(totalGameTime, 0, IsActive);
			inputHandler.Mouse.HandleEvents(totalGameTime, 0, IsActive, GUI.HasMouseFocus, mousePos);
			base.Update(totalGameTime);
		}

		protected override void Step(TimeSpan totalGameTime) {
			base.Step(totalGameTime);
		}

		/// <summary>
		/// Interpolate the specified alpha factor.
		/// </summary>
		/// <param name="alpha">Alpha interpolation.</param>
		protected override void Interpolate(float alpha) {
			base.Interpolate(alpha);
		}

		protected override void OnScreenshotSaved(string screenshot) {
			base.OnScreenshotSaved(screenshot);
			(Manager as Manager).ScreenshotNotifier.ScreenshotSaved(screenshot);
		}

		/// <summary>
		/// The window draw method.
		/// </summary>
		/// <param name="totalGameTime">Total game time.</param>
		public override void Draw(TimeSpan totalGameTime) {
			// Render targets are stacked as gamma, then filter, then base. Each SaveState is
			// matched by one RestoreState below in reverse order, so the base image lands in the
			// filter target, the filter output lands in the gamma target, and the last pass
			// reaches the screen.
			if(Engine.Gamma.Factor != 1f) {
				if(GammaTarget == null || GammaTarget.IsDisposed) {
					(manager as Manager).CreateGammaTarget();
				}
				GraphicsDevice.SaveState();
				GraphicsDevice.SetRenderTarget(GammaTarget);
			}
			if(FilterEnabled) {
				GraphicsDevice.SaveState();
				GraphicsDevice.SetRenderTarget(FilterTarget);
			}
			GraphicsDevice.SaveState();
			GraphicsDevice.SetRenderTarget(BaseTarget);
			// Mist and GUI are both drawn at base resolution before any scaling.
			mist.Render(spriteBatch, totalGameTime, logo, title, logoY);
			GUI.Render();
			if(Scaled) {
				Scale2x.NearestNeighbor = !Engine.UseTBScale2x;
				GraphicsDevice.RestoreState();
				Rectangle bounds = GraphicsDevice.Viewport.Bounds;
				// When the viewport is exactly twice the base target in both directions, Scale2x
				// draws straight to the screen. Any other size is first scaled into a texture and
				// then stretched over the viewport.
				if(bounds.Width == BaseTarget.Width * 2 && bounds.Height == BaseTarget.Height * 2) {
					GraphicsDevice.Clear(Color.Black);
					GraphicsDevice.SetViewport(Viewport);
					Scale2x.DrawScaled(BaseTarget);
				}
				else {
					GraphicsDevice.SetViewport(Viewport);
					Scale2x.ScaleToTexture(BaseTarget);
					GraphicsDevice.Clear(Color.Black);
					spriteBatch.Begin();
					spriteBatch.Draw(Scale2x.ScaledTexture, new Rectangle(0, 0, Viewport.Width, Viewport.Height), Color.White);
					spriteBatch.End();
				}
			}
			else {
				GraphicsDevice.RestoreState();
				spriteBatch.Begin();
				spriteBatch.Draw(BaseTarget, Vector2.Zero, Color.White);
				spriteBatch.End();
			}
			if(FilterEnabled) {
				GraphicsDevice.RestoreState();
				if(Filter == GraphicsFilter.Retro) {
					Retro.Draw(FilterTarget);
				}
				else {
					Sketch.DrawSketched(FilterTarget);
				}
			}
			if(Engine.Gamma.Factor != 1f) {
				GraphicsDevice.RestoreState();
				Engine.Gamma.DrawCorrected(GammaTarget);
			}
			// The version text is drawn after every target is restored, so filters, gamma and
			// scaling do not touch it. It is right-aligned 5 pixels from the edge: a 40-wide
			// string on a 1280-wide viewport starts at x = 1235.
			string version;
			if(Engine.Version > VersionInfo.Zero) {
				version = "v" + Engine.Version.ToStringInvariant();
			}
			else {
				version = "Unknown version";
			}
			var size = fpsFont.MeasureString(version);
			spriteBatch.Begin();
			spriteBatch.DrawString(fpsFont, version, new Vector2(Viewport.Width - size.X - 5f, 0f), Color.White);
			spriteBatch.End();
			// The Manager draws its pointer only while a screenshot is being taken.
			if(screenshot) {
				(Manager as Manager).DrawPointer(spriteBatch);
			}
			base.Draw(totalGameTime);
		}

		#region IMidBossGameMode implementation

		/// <summary>
		/// Width and Height use the base target when one exists and fall back to the viewport
		/// otherwise, so layout uses base-resolution units when scaling.
		/// </summary>
		public int Width {
			get {
				return BaseTarget == null ? Viewport.Width : BaseTarget.Width;
			}
		}

		public int Height {
			get {
				return BaseTarget == null ? Viewport.Height : BaseTarget.Height;
			}
		}

		/// <summary>
		/// These properties forward to the Manager, so this mode reads and writes the Manager's
		/// render targets, scaler and filters directly.
		/// </summary>
		public bool Scaled {
			get {
				return (Manager as Manager).Scaled;
			}
			set {
				(Manager as Manager).Scaled = value;
			}
		}

		public RenderTarget2D BaseTarget {
			get {
				return (Manager as Manager).BaseTarget;
			}
			set {
				(Manager as Manager).BaseTarget = value;
			}
		}

		public TBScale2x Scale2x {
			get {
				return (Manager as Manager).Scale2x;
			}
			set {
				(Manager as Manager).Scale2x = value;
			}
		}

		public bool FilterEnabled {
			get {
				return (Manager as Manager).FilterEnabled;
			}
		}

		public GraphicsFilter Filter {
			get { return (Manager as Manager).Filter; }
			set {
				(Manager as Manager).Filter = value;
			}
		}

		public RetroMode RetroMode {
			get {
				return (Manager as Manager).RetroMode;
			}
			set {
				(Manager as Manager).RetroMode = value;
			}
		}

		public RenderTarget2D FilterTarget {
			get {
				return (Manager as Manager).FilterTarget;
			}
			set {
				(Manager as Manager).FilterTarget = value;
			}
		}

		public RenderTarget2D GammaTarget {
			get {
				return (manager as Manager).GammaTarget;
			}
		}

		public Retro Retro {
			get {
				return (Manager as Manager).Retro;
			}
		}

		public Sketch Sketch {
			get {
				return (Manager as Manager).Sketch;
			}
		}
		/// <summary>
		/// Must be set before Start for the error message to appear.
		/// </summary>
		public Exception LoadException {
			get {
				return loadException;
			}
			set {
				loadException = value;
			}
		}

		#endregion
	}
}
