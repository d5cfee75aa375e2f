/*
 * Runs the game as a turn-based state machine driven by the platform loop. Run feeds key events to
 * the input handler, then calls Update and draws. The Mode field decides what each bound key does:
 * move, move a cursor, pick a menu entry, or confirm. A player action ends the turn, Update then
 * advances nearby mobiles one step at a time, and BeginTurn hands control back and autosaves.
 * Attacks pause the turn: a sound is played, and the follow-up step is kept in SoundFunc until
 * Update sees that the sound's length has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBossClassic.Render;
using MidBossClassic.Ui;
using MidBossClassic.Cfg;
using MidBossClassic.Maps;
using MidBossClassic.Mobs;
using MidBossClassic.Skills;
using MidBossClassic.Ai;
using MidBossClassic.Pc;
using MidBossClassic.Music;

namespace MidBossClassic
{
    /// <summary>
    /// The game itself is a renderable, added to the renderer's list in the constructor, so that
    /// its Render method can draw the targeting reticule.
    /// </summary>
    public class Game : Renderable
    {
        /// <summary>
        /// Set once through InitProvider and shared by every Game instance; the constructor refuses
        /// to run while it is null.
        /// </summary>
        private static IGameProvider provider;

        /// <summary>
        /// Must be called before the constructor. Besides storing the provider, it hands the
        /// provider's file system to Engine, which LoadGame, ConfirmMenu and MobileDied use to
        /// check for or delete the save file.
        /// </summary>
        public static void InitProvider(IGameProvider provider)
        {
            Game.provider = provider;
            Engine.FileSystem = provider.FileSystem;
        }

        public static bool GodMode = false;

        /// <summary>
        /// Each instance starts from the static default names. Static fields are initialised before
        /// any instance exists, so the defaults are always set when these initialisers read them.
        /// </summary>
        public string ConfigFile = DefaultConfigFile;
        public static string DefaultConfigFile = "midboss.ini";
        public string SaveFile = DefaultSaveFile;
        public static string DefaultSaveFile = "save.db";

        /// <summary>
        /// The three parts are master, sound and music volume. SetVolume divides each by 100 before
        /// passing it to the provider, so 50 becomes 0.5.
        /// </summary>
        public Tuple<int, int, int> Volume = new Tuple<int, int, int>(50, 100, 100);
        public bool AttackOnBump = false;
        public bool AttackConfirms = false;
        public bool RememberTarget = false;
        public bool MultiKeyDiagonals = false;
        /// <summary>
        /// Used only in multi-key diagonal mode. It holds the first orthogonal key held down, and
        /// HasMovedDiagonally records whether a second key already produced a diagonal step, so the
        /// key release knows whether to step.
        /// </summary>
        public Direction? BaseDir = null;
        public bool HasMovedDiagonally = false;

        public Config Config;

        public bool Quitting = false;

        public InputHandler Input;

        public Renderer Renderer;
        public UI UI;

        /// <summary>
        /// Tick value from the previous Run call, used to compute the frame delta. It starts at 0,
        /// so the first frame's delta is the provider's whole tick count.
        /// </summary>
        public long lastTick;
        public Cursor Cursor;

        public Level Level;
        public List<Level> Levels;

        /// <summary>
        /// False while mobiles act. Most input handlers return early when it is false, and
        /// BeginTurn sets it back to true.
        /// </summary>
        public bool PlayersTurn = true;
        /// <summary>
        /// The elapsed time Update must build up for each mobile step during the AI phase. A larger
        /// value makes mobiles act more slowly.
        /// </summary>
        public int MoveSpeed = 50;
        public Save Save;

        /// <summary>
        /// Queue of mobiles still to act in the current AI phase. EndTurn fills it from the level's
        /// mobiles, and PopMobile drains it from the front.
        /// </summary>
        public List<Mobile> Mobiles = new List<Mobile>();
        public long MoveElapsed = 0;

        public Mobile Target;
        /// <summary>
        /// While this is set, Update does nothing but count time toward the sound's length. When
        /// that time has passed, it clears this field and calls SoundFunc.
        /// </summary>
        public ISound CurSound;
        public long SoundElapsed = 0;
        public Action SoundFunc;
        /// <summary>
        /// The action of the mobile currently attacking. MobileAttack sets it, and EndAttack clears
        /// it once the attack resolves in AI mode.
        /// </summary>
        public Activity Activity = null;

        /// <summary>
        /// Read when targeting starts, if RememberTarget is on. GetLastTarget drops it once that
        /// mobile is dead.
        /// </summary>
        public Mobile LastTarget = null;

        /// <summary>
        /// Health at the last music damage event. Update compares the player mobile's health
        /// against it to detect new damage.
        /// </summary>
        public int LastHP = 0;

        /// <summary>
        /// Names of the configured bindings, rebuilt by BindKeys and shared by reference with the
        /// options screen.
        /// </summary>
        public List<string> KeyBinds = new List<string>();

        public Mobile Source;

        /// <summary>
        /// Drives the whole input dispatch. Confirm, Move and CloseUI all branch on this value, so
        /// each new screen needs a case in those methods.
        /// </summary>
        public Mode Mode = Mode.TitleScreen;

        public MusicHandler Music;
        public IMusic TitleMusic;

        public Game()
        {
            // Everything below depends on the provider's sub-systems, so construction fails early
            // instead of failing partway through.
            if (provider == null)
                throw new InvalidOperationException("Before calling new Game, pass a game provider to Game.InitProvider");

            // The sub-providers must be installed before Content.Init, the input handler and the
            // Save calls that use them.
            Content.InitProvider(provider.Content);
            InputHandler.InitProvider(provider.Input);
            Font.InitProvider(provider.Font);
            Save.InitProvider(provider.Database);

            Volume = new Tuple<int, int, int>(50, 100, 100);
            Config = new Config(ConfigFile);
            Input = new InputHandler();

            Renderer = new Renderer(Engine.Scale, provider.Display);
            Content.Init();
            // Game is added before any level renderer. StartGame and ClimbStairs later insert the
            // level renderer at index 0, ahead of it in the list.
            Renderer.Renderables.Add(this);
            UI = new UI(Renderer);

            // The options screen must hold the config before ReadConfig runs. BindKeys, called at
            // the end of ReadConfig, writes the key list into UI.Options.
            UI.Options.Config = Config;
            ReadConfig();
            // Volumes read from the config are applied before the title music starts, so it plays
            // at the configured level.
            SetVolume(Volume);
            Content.LoadMusic("imps lament.ogg", "misc");
            TitleMusic = Content.GetMusic("imps lament");
            TitleMusic.Play();

            Cursor = new Cursor();
            Levels = new List<Level>();
            PlayersTurn = true;
            MoveSpeed = 50;

            Mobiles = new List<Mobile>();
            MoveElapsed = 0;

            // Any key on the title screen goes to AnyKey, which opens the main menu.
            Input.PressAnyKey(AnyKey);
        }

        /// <summary>
        /// A null playerData starts a fresh run. Otherwise it rebuilds every explored floor from
        /// the open save and restores the player into the saved floor. Either way it resets the
        /// turn state and writes an initial save.
        /// </summary>
        public void StartGame(Dictionary<string, object> playerData = null)
        {
            if (TitleMusic != null)
                TitleMusic.Stop();
            // The music handler and its three dungeon tracks are created only on the first start;
            // later restarts reuse them.
            if (Music == null)
            {
                Music = new MusicHandler(provider);
                SetVolume(Volume);
                Music.AddMusic(Content.GetMusic("dungeon1"));
                Music.AddMusic(Content.GetMusic("dungeon2"));
                Music.AddMusic(Content.GetMusic("dungeon3"));
            }
            if (Level != null)
                Level.CleanUp();
            // LoadGame opens the save before calling this method, so a new save is created only
            // for a new game or when the previous save was closed.
            if (Save == null || Save.Closed)
                Save = Save.CreateNew(SaveFile);
            // Resets the mobile ID counter before any level is generated or loaded, so IDs restart
            // for this run.
            Mobile.CurID = 0;
            Engine.Player.Reset();

            Engine.ClearLog();
            UI.MainMenu.Hide();
            UI.BottomPane.Show();
            UI.TextLog.Show();
            UI.DeathScreen.Hide();

            Mode = Mode.Default;
            Levels = new List<Level>();

            if (playerData == null)
            {
                // The first floor is generated and registered with the save before the player's
                // stats are set up.
                Level = Level.Generate(Engine.RoomSize, Engine.FloorWidth, Engine.FloorHeight, 0, true);
                Save.AddFloor(Level);

                // The player's stat pool starts equal to the starting mobile's own stats, so the
                // stat-point caps in ConfirmStatPoint begin at the form's values.
                Engine.Player.Health = Engine.Player.Mobile.MaxHealth;
                Engine.Player.Str = Engine.Player.Mobile.Str;
                Engine.Player.Agi = Engine.Player.Mobile.Agi;
                Engine.Player.Con = Engine.Player.Mobile.Con;
                Engine.Player.Mag = Engine.Player.Mobile.Mag;
                Engine.Player.Wil = Engine.Player.Mobile.Wil;
                Engine.Player.Mobile.Health = Engine.Player.Mobile.MaxHealth;

                Engine.Player.Floor = 1;
                Engine.Player.ExploredFloors = 1;
                Levels.Add(Level);
            }
            else
            {
                //load floors first
                dynamic exploredFloors = playerData["ExploredFloors"];
                dynamic floor = playerData["Floor"];

                // Floors are stored from 1 to ExploredFloors and appended in order, so Levels[i -
                // 1] is floor i. ClimbStairs relies on that indexing. The current level is the one
                // whose number matches the saved Floor.
                for (int i = 1; i < exploredFloors + 1; i++)
                {
                    var data = Save.GetFloorData(i);
                    Levels.Add(Level.Load(data));
                    if (i == floor)
                        Level = Levels.Last();
                }
            }
            // MobileDied handles every death on the current level. ClimbStairs moves this
            // subscription when the level changes.
            Level.OnMobileDeath += MobileDied;
            // Inserted at index 0, so the level renderer comes before the Game itself in the
            // renderer's list.
            Renderer.Renderables.Insert(0, Level.Renderer);

            PlayersTurn = true;
            MoveSpeed = 50;

            Mobiles = new List<Mobile>();
            MoveElapsed = 0;

            Target = null;
            CurSound = null;
            SoundElapsed = 0;
            SoundFunc = null;
            Activity = null;

            KeyBinds = new List<string>();


            Engine.Log("Welcome to Mid Boss!");
            Engine.Log("Press 'L' to resize this log to various sizes.");
            Engine.Log("");
            Engine.Log("You are an imp, a weak creature with the ability to");
            Engine.Log("possess other creatures. You want to become the");
            Engine.Log("dungeon's final boss, who resides on floor 12.");
            Engine.Log("");
            Engine.Log("Possess creatures to learn their abilities, level up");
            Engine.Log("to add stat bonusses to any possessed creature.");
            Engine.Log("");
            Engine.Log("WASD+QRZC or numpad to move, POI or 123 for menus.");
            Engine.Log("Space/enter to confirm.");
            Engine.Log("Space/numpad 5 to wait.");
            if (Config.AllowWindowResizing)
                Engine.Log("F9/F10 to resize the window.");

            //set player and bind to mobile after Level and renderer are set up
            if (playerData != null)
            {
                // This step waits until Level is chosen: Tracking is looked up in the loaded
                // level's mobiles, so the player re-possesses the same mobile it had when saved.
                Engine.Player.Load(playerData);
                Engine.Player.Possess(Level.Mobiles[Engine.Player.Tracking]);
                Level.Track(Engine.Player.Mobile); 
            }
            // Every mobile saves its state before the first floor save, so the save written below
            // reflects the starting state.
            foreach (var mob in Level.Mobiles.Values)
                mob.Save();
            // Seeds the damage baseline that Update compares against when sending music damage
            // events.
            LastHP = Engine.Player.Mobile.Health;

            UI.BottomPane.Floor = Engine.Player.Floor;
            PlayersTurn = true;
            MoveElapsed = 0;
            Mode = Mode.Default;

            // The player's state, including the floor number, is written in one transaction
            // together with the current floor.
            Engine.Player.Save();
            Save.Begin();
            Save.SaveFloor(Level);
            Save.SavePlayer(Engine.Player);
            Save.Commit();
        }

        /// <summary>
        /// Opens the existing save file and starts from its player data. Because Save is then open,
        /// StartGame reuses it instead of creating a new one.
        /// </summary>
        public void LoadGame()
        {
            Save = new Save(SaveFile);
            Save.Open(true);
            var data = Save.GetPlayerData();
            StartGame(data);
        }

        /// <summary>
        /// Attaches the same handler to both the primary and the alternate key of a config option.
        /// The option's name is passed along, which is the string that Move, ResizeWindow and the
        /// other handlers compare info against.
        /// </summary>
        public void BindKey(KeyEvent _event, ConfigOption cfg, Action<KeyEvent, int, object> func)
        {
            if (cfg == null)
            {
                Console.WriteLine("No binding found for function");
                return;
            }
            // Either key may be unset; only the keys that are present get a handler.
            if (cfg.Value != null)
                Input.AttachHandler(_event, cfg.Value, func, cfg.Name);
            if (cfg.AltValue != null)
                Input.AttachHandler(_event, cfg.AltValue, func, cfg.Name);
            // The name is recorded even when neither key is set, so the options screen still lists
            // the binding.
            KeyBinds.Add(cfg.Name);
        }

        /// <summary>
        /// Backspace and Delete are bound to this in every mode, but it acts only on the options
        /// screen, where it clears the selected binding.
        /// </summary>
        public void Unbind(KeyEvent _event, int key, object info)
        {
            if (Mode != Mode.Options)
                return;
            UI.Options.Unbind();
        }

        /// <summary>
        /// Reads the volumes and movement options from the Engine section. It then rebuilds all key
        /// bindings, so changed keys or a changed MultiKeyDiagonals value take effect at once.
        /// </summary>
        public void ReadConfig()
        {
            Volume = new Tuple<int, int, int>(
                Config.GetValue("Engine", "MasterVolume"),
                Config.GetValue("Engine", "SoundVolume"),
                Config.GetValue("Engine", "MusicVolume")
                );
            AttackOnBump = Config.GetValue("Engine", "AttackOnBump");
            AttackConfirms = Config.GetValue("Engine", "AttackConfirms");
            RememberTarget = Config.GetValue("Engine", "RememberTarget");
            MultiKeyDiagonals = Config.GetValue("Engine", "MultiKeyDiagonals");
            BindKeys();
        }

        public void Test(KeyEvent _event, int key, object info)
        {
            return;
        }

        /// <summary>
        /// Clears every handler and rebuilds the bindings from the current config. The arrow keys
        /// are always bound as well as any configured movement keys.
        /// </summary>
        public void BindKeys()
        {
            // Clearing first stops bindings from piling up, because ApplyOptions calls this
            // through ReadConfig again each time the options screen closes.
            Input.ClearHandlers();
            KeyBinds = new List<string>();

            // These two keys are attached directly, without a config option, so they always work
            // for unbinding.
            Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Backspace), Unbind, "Unbind");
            Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Delete), Unbind, "Unbind");
            // In multi-key mode the orthogonal keys also get key-up handlers. MovePlayerEnd uses
            // the release of the first key to take the orthogonal step when no diagonal was made.
            if (MultiKeyDiagonals)
            {
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Up), Move, "Up");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Down), Move, "Down");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Left), Move, "Left");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Right), Move, "Right");
                Input.AttachHandler(KeyEvent.Up, InputHandler.GetKey(Keys.Up), MovePlayerEnd, "Up");
                Input.AttachHandler(KeyEvent.Up, InputHandler.GetKey(Keys.Down), MovePlayerEnd, "Down");
                Input.AttachHandler(KeyEvent.Up, InputHandler.GetKey(Keys.Left), MovePlayerEnd, "Left");
                Input.AttachHandler(KeyEvent.Up, InputHandler.GetKey(Keys.Right), MovePlayerEnd, "Right");

                // The configured keys get the same down and up pair as the arrow keys.
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Up", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Down", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Left", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Right", alt: true), Move);
                BindKey(KeyEvent.Up, Config.GetOption("KeyBinds", "Up", alt: true), MovePlayerEnd);
                BindKey(KeyEvent.Up, Config.GetOption("KeyBinds", "Down", alt: true), MovePlayerEnd);
                BindKey(KeyEvent.Up, Config.GetOption("KeyBinds", "Left", alt: true), MovePlayerEnd);
                BindKey(KeyEvent.Up, Config.GetOption("KeyBinds", "Right", alt: true), MovePlayerEnd);
            }
            else
            {
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Up), Move, "Up");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Down), Move, "Down");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Left), Move, "Left");
                Input.AttachHandler(KeyEvent.Down, InputHandler.GetKey(Keys.Right), Move, "Right");

                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Up", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Down", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Left", alt: true), Move);
                BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Right", alt: true), Move);
            }

            // Diagonal and other action bindings are the same in both modes. In multi-key mode,
            // MovePlayerTry ignores the diagonal keys while the player moves, but they still move
            // menu and target cursors.
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "UpLeft", alt: true), Move);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "UpRight", alt: true), Move);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "DownLeft", alt: true), Move);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "DownRight", alt: true), Move);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Wait", alt: true), Wait);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "WaitOrConfirm", alt: true), WaitOrConfirm);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Status", alt: true), OpenStatsPane);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Form", alt: true), OpenFormPane);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Skills", alt: true), OpenSkillPane);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Attack", alt: true), BeginAttack);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Log", alt: true), ShowLog);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Confirm", alt: true), Confirm);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "Cancel", alt: true), CloseUI);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "WindowSizeUp", alt: true), ResizeWindow);
            BindKey(KeyEvent.Down, Config.GetOption("KeyBinds", "WindowSizeDown", alt: true), ResizeWindow);

            // Hands over the rebuilt list, since a new list object was created above.
            UI.Options.KeyBinds = KeyBinds;
        }

        /// <summary>
        /// Returns the remembered target unless it has died, in which case the memory is cleared
        /// and null is returned.
        /// </summary>
        public Mobile GetLastTarget()
        {
            if (LastTarget == null)
                return null;
            if (LastTarget != null && LastTarget.Dead)
                LastTarget = null;
            return LastTarget;
        }

        /// <summary>
        /// A null target never overwrites the memory, so confirming on an empty tile keeps the
        /// previous target.
        /// </summary>
        public void SetLastTarget(Mobile target)
        {
            if (target != null)
                LastTarget = target;
        }

        /// <summary>
        /// Callback for the input handler's any-key capture. It leaves the title screen for the
        /// main menu, or, on the options screen, passes the pressed key to the binding being
        /// edited.
        /// </summary>
        public void AnyKey(int key)
        {
            if (Mode == Mode.TitleScreen)
                OpenMenu();
            else if (Mode == Mode.Options)
                UI.Options.BindKey(key);
        }

        /// <summary>
        /// The pressed binding's name decides the direction. The scale is clamped to the engine's
        /// limits, and the renderer is resized only if the value really changed. For example, at
        /// MaxScale a WindowSizeUp press clamps back to the same value and does nothing.
        /// </summary>
        public void ResizeWindow(KeyEvent _event, int key, object info)
        {
            var scale = Engine.Scale;
            if ((string)info == "WindowSizeDown")
                Engine.Scale--;
            if ((string)info == "WindowSizeUp")
                Engine.Scale++;
            if (Engine.Scale < Engine.MinScale)
                Engine.Scale = Engine.MinScale;
            if (Engine.Scale > Engine.MaxScale)
                Engine.Scale = Engine.MaxScale;
            if (Engine.Scale != scale)
                Renderer.Resize(Engine.Scale);
        }

        /// <summary>
        /// The Cancel key's handler. It closes whatever the current mode shows and picks the next
        /// mode. From gameplay or the death screen it opens the in-game menu, and from the main
        /// menu it quits.
        /// </summary>
        public void CloseUI(KeyEvent _event, int key, object info)
        {
            if (Mode == Mode.SkillPane)
            {
                UI.SkillPane.Hide();
                Mode = Mode.Default;
            }
            else if (Mode == Mode.StatsPane)
            {
                UI.StatsPane.Hide();
                Mode = Mode.Default;
            }
            else if (Mode == Mode.FormPane)
            {
                UI.FormPane.Hide();
                Mode = Mode.Default;
            }
            else if (Mode == Mode.Target)
            {
                // Cancelling targeting hides the cursor without running Cursor.Func, so no turn is
                // spent.
                CancelCursor();
            }
            else if (Mode == Mode.Possession)
            {
                UI.PossessPane.Hide();
                Mode = Mode.Default;
                // Declining a possession from the choice screen cleans up the offered mobile after
                // the pane is hidden.
                UI.PossessPane.Mob.CleanUp();
            } 
            else if (Mode == Mode.Options)
            {
                UI.Options.Hide();
                // The options screen returns to whichever menu opened it: the title-screen main
                // menu or the in-game menu.
                if (UI.MainMenu.FromMode != Mode.TitleScreen)
                    Mode = Mode.InGameMenu;
                else
                    Mode = Mode.
                        MainMenu;
                UI.MainMenu.Show();
                ApplyOptions();
            }
            else if (Mode == Mode.MainMenu)
            {
                // Run sees Quitting on its next call, closes the save, saves the config and tells
                // the platform to stop.
                Quitting = true;
            }
            else if (Mode == Mode.InGameMenu)
            {
                UI.MainMenu.Hide();
                // Leaving the in-game menu restores the mode saved by OpenMenu. If that mode was
                // Dead, the death screen comes back.
                Mode = UI.MainMenu.FromMode;
                if (Mode == Mode.Dead)
                    UI.DeathScreen.Show();
            }
            else if (Mode == Mode.Default || Mode == Mode.Dead)
            {
                OpenMenu();
            }
        }

        /// <summary>
        /// Applies the volume sliders, stores the options in the config, writes the config, and
        /// rereads it so the game's flags and key bindings match.
        /// </summary>
        public void ApplyOptions()
        {
            SetVolume(UI.Options.GetVolume());

            UI.Options.Apply();
            Config.Save();
            //since menu uses the same copy as game
            ReadConfig();
        }

        /// <summary>
        /// The log style can change only during normal play on the player's turn.
        /// </summary>
        public void ShowLog(KeyEvent _event, int key, object info)
        {
            if (Mode != Mode.Default)
                return;
            if (!PlayersTurn)
                return;
            UI.TextLog.SwitchStyle();
        }

        /// <summary>
        /// Records the mode being left so that CloseUI and ConfirmMenu can return to it or check
        /// it. From the title screen this opens the main menu; from any other mode it opens the
        /// in-game menu.
        /// </summary>
        public void OpenMenu()
        {
            UI.MainMenu.FromMode = Mode;
            if (Mode == Mode.Dead)
                UI.DeathScreen.Hide();

            if (Mode != Mode.TitleScreen)
            {
                Mode = Mode.InGameMenu;
                UI.MainMenu.InGame = true;
            }
            else
            {
                Mode = Mode.MainMenu;
                UI.MainMenu.InGame = false;               
            }
            UI.MainMenu.Show();
            UI.TitleScreen.Hide();
        }

        /// <summary>
        /// Opened from a menu entry. CloseUI later decides which menu to return to from
        /// MainMenu.FromMode.
        /// </summary>
        public void OpenOptions()
        {
            Mode = Mode.Options;
            UI.Options.Show();
            UI.MainMenu.Hide();
        }

        /// <summary>
        /// The stats, form and skill panes toggle and switch among themselves. The same key again
        /// closes the open pane, and a different pane key closes the open one and opens its own. It
        /// does nothing outside these modes or while mobiles are acting.
        /// </summary>
        public void OpenStatsPane(KeyEvent _event, int key, object info)
        {
            if ((Mode != Mode.Default && Mode != Mode.StatsPane && Mode != Mode.SkillPane && Mode != Mode.FormPane) || !PlayersTurn)
                return;

            if (Mode != Mode.Default)
            {
                // The mode is saved before CloseUI resets it to Default, so the code can still
                // tell whether this key had opened the pane now closing.
                var mode = Mode;
                CloseUI(KeyEvent.Down, -1, null);
                if (mode == Mode.StatsPane)
                    return;
            }

            Mode = Mode.StatsPane;
            UI.StatsPane.Show();
        }

        /// <summary>
        /// Same toggle and switch rules as OpenStatsPane, applied to the form pane.
        /// </summary>
        public void OpenFormPane(KeyEvent _event, int key, object info)
        {
            if ((Mode != Mode.Default && Mode != Mode.StatsPane && Mode != Mode.SkillPane && Mode != Mode.FormPane) || !PlayersTurn)
                return;

            if (Mode != Mode.Default)
            {
                var mode = Mode;
                CloseUI(KeyEvent.Down, -1, null);
                if (mode == Mode.FormPane)
                    return;
            }

            Mode = Mode.FormPane;
            UI.FormPane.Show();
        }

        /// <summary>
        /// Same toggle and switch rules as OpenStatsPane, applied to the skill pane.
        /// </summary>
        public void OpenSkillPane(KeyEvent _event, int key, object info)
        {
            if ((Mode != Mode.Default && Mode != Mode.StatsPane && Mode != Mode.SkillPane && Mode != Mode.FormPane) || !PlayersTurn)
                return;

            if (Mode != Mode.Default)
            {
                var mode = Mode;
                CloseUI(KeyEvent.Down, -1, null);
                if (mode == Mode.SkillPane)
                    return;
            }

            Mode = Mode.SkillPane;
            UI.SkillPane.Show();
        }

        /// <summary>
        /// In normal play this starts targeting for a basic attack. If AttackConfirms is set,
        /// pressing it again while targeting confirms the target, just like the Confirm key.
        /// </summary>
        public void BeginAttack(KeyEvent _event, int key, object info)
        {
            if (!PlayersTurn)
                return;
            if (Mode == Mode.Default)
                BeginTarget(Attack);
            else if (Mode == Mode.Target && AttackConfirms)
                ConfirmTarget(_event, key, info);
        }

        /// <summary>
        /// Enters targeting mode. Cursor.Func stores what happens on confirm: Attack for a basic
        /// attack, UseSkill for a skill. The source defaults to the player mobile's position. The
        /// range is the skill's range, or 1 without a skill, so a plain attack reaches adjacent
        /// tiles only.
        /// </summary>
        public void BeginTarget(Action func, POINT? source=null, Skill skill=null)
        {
            Mode = Mode.Target;
            Cursor.Visible = true;
            // Refreshes the remembered target, which drops it if it has died since it was stored.
            LastTarget = GetLastTarget();

            Cursor.Func = func;

            if (source == null)
                source = Engine.Player.Mobile.Position;
            Cursor.Source = source.Value;

            // When remembering targets, the cursor first tries to jump to the last target. If that
            // fails, Source is set again to undo any change the failed attempt made.
            if (LastTarget != null && RememberTarget)
            {
                var attempt = Cursor.TryMove(LastTarget.X, LastTarget.Y, true);
                if (!attempt)
                    Cursor.Source = source.Value;
            }     

            Cursor.Skill = skill;
            if (Cursor.Skill != null)
                Cursor.Range = skill.Range;
            else
                Cursor.Range = 1;
        }

        /// <summary>
        /// Resolves a confirmed target. Targeting is cancelled, and no turn is spent, when the tile
        /// is empty, when the player targets itself without a skill, or when there is no line of
        /// sight. Otherwise the game enters Attack mode and the swing sound plays before
        /// ResolvePlayerAttack.
        /// </summary>
        public void Attack()
        {
            Cursor.Visible = false;
            Mobile target = Level.MobileAt(Cursor.X, Cursor.Y);
            var LOS = Level.CheckLos(new POINT(Engine.Player.Mobile.X, Engine.Player.Mobile.Y), new POINT(Cursor.X, Cursor.Y));
            // A skill may target the player's own mobile, but a plain attack may not.
            if (target == null || (target == Engine.Player.Mobile && Cursor.Skill == null) || !LOS)
            {
                if (!LOS)
                    Engine.Log("You cannot see that");
                Mode = Mode.Default;
                return;
            }

            Mode = Mode.Attack;
            Target = target;
            Source = Engine.Player.Mobile;

            // Plain attacks use the swing sound. A skill uses its own swing sound, and one without
            // a sound gets null, which makes PlaySoundAndWait resolve at once.
            var sound = Content.GetSound("swing");
            if (Cursor.Skill != null)
            {
                if (Cursor.Skill.SwingSound != null)
                    sound = Content.GetSound(Cursor.Skill.SwingSound);
                else
                    sound = null;
            }
            // The hit is resolved only after the sound's length has passed, through SoundFunc in
            // Update.
            PlaySoundAndWait(sound, ResolvePlayerAttack);
        }

        /// <summary>
        /// Shared by player and mobile attacks. Without a skill a physical attack is resolved, and
        /// a bump sound plays only when the result is non-null. With a skill the result names its
        /// own sound. Either way EndAttack runs, after the sound if there is one.
        /// </summary>
        public void ResolveAttack(Mobile source, Mobile target, Skill skill=null)
        {
            if (skill == null)
            {
                var attackResult = Combat.ResolvePhysicalAttack(source, target, 1);
                if (attackResult != null)
                    PlaySoundAndWait(Content.GetSound("bump"), EndAttack);
                else
                    EndAttack();
            }
            else
            {
                var result = Combat.ResolveSkill(skill, source, target);
                if (result.Sound != null)  
                    PlaySoundAndWait(Content.GetSound(result.Sound), EndAttack);
                else
                    EndAttack();
            }
        }

        /// <summary>
        /// Checks whether the skill can affect the chosen target before spending points. The cost
        /// is taken only when it can. When it cannot, the game returns to normal play without
        /// ending the turn. The player's points were checked against the cost when the skill was
        /// chosen.
        /// </summary>
        public void ResolvePlayerAttack()
        {
            if (Cursor.Skill != null)
            {
                if (Cursor.Skill.CanTarget(Target))
                    Engine.Player.Sp -= Cursor.Skill.Cost;
                else
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    Mode = Mode.Default;
                    return;
                }
            }

            ResolveAttack(Source, Target, Cursor.Skill);
        }

        /// <summary>
        /// Called from Update when a mobile returns an attack activity. It stores the activity so
        /// that ResolveMobileAttack can read its source, target and skill after the swing sound. A
        /// skill supplies its own swing sound name.
        /// </summary>
        public void MobileAttack(Activity activity)
        {
            Activity = activity;
            string swingSound = "swing";
            if (Activity is ActAttack && ((ActAttack)Activity).Skill != null)
                swingSound = ((ActAttack)Activity).Skill.SwingSound;
            PlaySoundAndWait(Content.GetSound(swingSound), ResolveMobileAttack);
        }

        /// <summary>
        /// Reads the stored activity after the sound. An activity of any other type is resolved
        /// with a null source and target.
        /// </summary>
        public void ResolveMobileAttack()
        {
            if (Activity is ActAttack)
            {
                var action = (ActAttack)Activity;
                ResolveAttack(action.Source, action.Target, action.Skill);
            }
            else
                ResolveAttack(null, null);            
        }

        /// <summary>
        /// Ends an attack. A player attack, in Attack mode, returns to Default and ends the
        /// player's turn. A mobile attack, in AI mode, only clears the activity so Update can
        /// continue with the next mobiles.
        /// </summary>
        public void EndAttack()
        {
            if (Mode == Mode.Attack)
            {
                Mode = Mode.Default;
                EndTurn();
            }
            else if (Mode == Mode.AI) //true for mobs
            {
                Activity = null;
            }
            Target = null;
            Source = null;
        }

        /// <summary>
        /// Starts a blocking sound. Update stops all other processing until the sound's length has
        /// elapsed, then calls func. A null sound calls func at once, inside this call.
        /// </summary>
        public void PlaySoundAndWait(ISound sound, Action func)
        {
            if (sound == null)
            {
                func();
                return;
            }
            SoundElapsed = 0;
            CurSound = sound;

            Engine.PlaySound(CurSound);
            SoundFunc = func;
        }

        /// <summary>
        /// Runs the stored confirm action, Attack or UseSkill. Afterwards, if remembering is on, it
        /// stores whichever mobile stands under the cursor.
        /// </summary>
        public void ConfirmTarget(KeyEvent _event, int key, object info)
        {
            if (Cursor.Visible)
                Cursor.Func();
            if (RememberTarget)
                SetLastTarget(Level.MobileAt(Cursor.X, Cursor.Y));
        }

        /// <summary>
        /// Checks the selected skill before targeting. Passive skills, and skills costing more than
        /// the current points, are refused with a sound and the pane stays open.
        /// </summary>
        public void ConfirmSkillUse()
        {
            var skill = UI.SkillPane.GetSelectedSkill();
            if (Engine.Player.Sp < skill.Cost || skill.Passive)
            {
                Engine.PlaySound(Content.GetSound("nope"));
                return;
            }
            // CloseUI hides the skill pane and returns to Default before BeginTarget switches to
            // Target mode with this skill.
            CloseUI(KeyEvent.Down, -1, null);
            BeginTarget(UseSkill, skill: skill);
        }

        /// <summary>
        /// Confirm action for skill targeting. Attack does the actual work, using the skill stored
        /// on the cursor by BeginTarget.
        /// </summary>
        public void UseSkill()
        {
            Cursor.Visible = false;
            var target = Level.MobileAt(Cursor.X, Cursor.Y);
            Attack();
        }

        /// <summary>
        /// Spends one player stat point on the stat at the pane's cursor: 0 health, 1 Str, 2 Agi, 3
        /// Con, 4 Mag, 5 Wil. The player's pool grows, and the possessed mobile gets the new value
        /// capped at its form's maximum. A stat already at the cap is refused with a sound and no
        /// point is spent.
        /// </summary>
        public void ConfirmStatPoint()
        {
            if (Engine.Player.StatPoints <= 0)
                return;
            int cursorPos = UI.StatsPane.CursorPos;

            if (cursorPos == 0)
            {
                // Health rises by 3 per point. For example, with a pool of 10, MaxHealth 10 and
                // FormHealth 12, the pool becomes 13, MaxHealth becomes min(12, 13) = 12, and
                // current health rises by the difference, 2.
                if (Engine.Player.Health >= Engine.Player.Mobile.FormHealth)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Health += 3;
                var prevHealth = Engine.Player.Mobile.MaxHealth;
                Engine.Player.Mobile.MaxHealth = Math.Min(Engine.Player.Mobile.FormHealth, Engine.Player.Health);
                var dif = Engine.Player.Mobile.MaxHealth - prevHealth;
                Engine.Player.Mobile.Health += dif;
            }
            else if (cursorPos == 1)
            {
                // The other stats follow the same pattern, raising the pool by one and clamping
                // the mobile's value to the form's stat.
                if (Engine.Player.Str >= Engine.Player.Mobile.FormStr)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Str++;
                Engine.Player.Mobile.Str = Math.Min(Engine.Player.Mobile.FormStr, Engine.Player.Str);
                
            }
            else if (cursorPos == 2)
            {
                if (Engine.Player.Agi >= Engine.Player.Mobile.FormAgi)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Agi++;
                Engine.Player.Mobile.Agi = Math.Min(Engine.Player.Mobile.FormAgi, Engine.Player.Agi);
            }
            else if (cursorPos == 3)
            {
                if (Engine.Player.Con >= Engine.Player.Mobile.FormCon)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Con++;
                Engine.Player.Mobile.Con = Math.Min(Engine.Player.Mobile.FormCon, Engine.Player.Con);
            }
            else if (cursorPos == 4)
            {
                if (Engine.Player.Mag >= Engine.Player.Mobile.FormMag)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Mag++;
                Engine.Player.Mobile.Mag = Math.Min(Engine.Player.Mobile.FormMag, Engine.Player.Mag);
            }
            else if (cursorPos == 5)
            {
                if (Engine.Player.Wil >= Engine.Player.Mobile.FormWil)
                {
                    Engine.PlaySound(Content.GetSound("nope"));
                    return;
                }
                Engine.Player.Wil++;
                Engine.Player.Mobile.Wil = Math.Min(Engine.Player.Mobile.FormWil, Engine.Player.Wil);
            }

            
            // Reached only after a stat was raised, because every refused case returns earlier.
            Engine.Player.StatPoints--;
            Engine.PlaySound(Content.GetSound("uiping"));
            Engine.Player.CheckMastery();
        }

        /// <summary>
        /// Spends one of the current form's own stat points. It adds to that form's stored bonus
        /// and to the live mobile. No cap is applied here, and SetPossessStats adds the stored
        /// bonus again whenever this form is possessed.
        /// </summary>
        public void ConfirmFormPoint()
        {
            var data = Engine.Player.GetFormData();
            if (data.StatPoints <= 0)
                return;
            int cursorPos = UI.FormPane.CursorPos;

            // Health gains 3 in the stored bonus, the maximum and the current value, so the mobile
            // keeps its missing health the same.
            if (cursorPos == 0)
            {
                data.Health += 3;
                Engine.Player.Mobile.Health += 3;
                Engine.Player.Mobile.MaxHealth += 3;
            }
            else if (cursorPos == 1)
            {
                data.Str++;
                Engine.Player.Mobile.Str++;
            }
            else if (cursorPos == 2)
            {
                data.Agi++;
                Engine.Player.Mobile.Agi++;
            }
            else if (cursorPos == 3)
            {
                data.Con++;
                Engine.Player.Mobile.Con++;
            }
            else if (cursorPos == 4)
            {
                data.Mag++;
                Engine.Player.Mobile.Mag++;
            }
            else if (cursorPos == 5)
            {
                data.Wil++;
                Engine.Player.Mobile.Wil++;
            }
            data.StatPoints--;
            Engine.PlaySound(Content.GetSound("uiping"));
        }

        /// <summary>
        /// The Confirm key's handler. The current mode decides which confirm routine runs.
        /// </summary>
        public void Confirm(KeyEvent _event, int key, object info)
        {
            if (Mode == Mode.Target)
                ConfirmTarget(_event, key, info);
            else if (Mode == Mode.SkillPane)
                ConfirmSkillUse();
            else if (Mode == Mode.StatsPane)
                ConfirmStatPoint();
            else if (Mode == Mode.FormPane)
                ConfirmFormPoint();
            else if (Mode == Mode.Possession)
                Possess(UI.PossessPane.Mob);
            else if (Mode == Mode.MainMenu || Mode == Mode.InGameMenu)
                ConfirmMenu();         
            else if (Mode == Mode.Options)
            {
                UI.Options.Confirm();
                // If confirming on the options screen started a key rebind, the next key pressed
                // is captured through AnyKey.
                if (UI.Options.Binding)
                    Input.PressAnyKey(AnyKey);
            }
        }

        /// <summary>
        /// Main and in-game menu entries: 0 starts a new game, 1 loads the save from the main menu
        /// or resumes from the in-game menu, 2 opens options, 3 quits.
        /// </summary>
        public void ConfirmMenu()
        {
            if (UI.MainMenu.CursorPos == 0)
            {
                // An open save is closed and dropped so that StartGame creates a new save with
                // Save.CreateNew.
                if (Save != null && !Save.Closed)
                {
                    Save.Close();
                    Save = null;
                }
                StartGame();
            }
            else if (UI.MainMenu.CursorPos == 1)
            {
                // From the title menu, entry 1 loads the save if the file exists. From the in-game
                // menu it resumes play, except after death, when there is nothing to resume.
                if (Mode == Mode.MainMenu)
                {
                    if (Engine.FileSystem.Exists(SaveFile))
                        LoadGame();
                    else
                        Engine.PlaySound(Content.GetSound("nope"));
                }
                else if (UI.MainMenu.FromMode != Mode.Dead)
                {
                    // Resuming works like pressing Cancel in the in-game menu, which restores the
                    // mode saved before the menu opened.
                    CloseUI(KeyEvent.Down, 0, null);
                }
                else
                    Engine.PlaySound(Content.GetSound("nope"));
            }
            else if (UI.MainMenu.CursorPos == 2)
            {
                OpenOptions();
            }
            else if (UI.MainMenu.CursorPos == 3)
            {
                Quitting = true;
            }
        }

        /// <summary>
        /// One key serves two purposes: it passes the turn in normal play and confirms in every
        /// other mode.
        /// </summary>
        public void WaitOrConfirm(KeyEvent _event, int key, object info)
        {
            if (Mode == Mode.Default)
                Wait(_event, key, info);
            else
                Confirm(_event, key, info);
        }

        /// <summary>
        /// Passing the turn is just EndTurn, so mobiles act without the player moving.
        /// </summary>
        public void Wait(KeyEvent _event, int key, object info)
        {
            if (Mode != Mode.Default)
                return;
            EndTurn();
        }

        /// <summary>
        /// Leaves targeting without calling the stored confirm action.
        /// </summary>
        public void CancelCursor()
        {
            Cursor.Visible = false;
            Mode = Mode.Default;
        }

        /// <summary>
        /// Steps the target cursor one tile in the named direction. The y axis grows downward, so
        /// Up is -1. Cursor.TryMove decides whether the step is allowed.
        /// </summary>
        public void MoveCursor(KeyEvent _event, int key, object info)
        {
            var direction = (string)info;
            if (direction == "Down")
                Cursor.TryMove(0, 1);
            else if (direction == "Up")
                Cursor.TryMove(0, -1);
            else if (direction == "Right")
                Cursor.TryMove(1, 0);
            else if (direction == "Left")
                Cursor.TryMove(-1, 0);
            else if (direction == "UpLeft")
                Cursor.TryMove(-1, -1);
            else if (direction == "UpRight")
                Cursor.TryMove(1, -1);
            else if (direction == "DownLeft")
                Cursor.TryMove(-1, 1);
            else if (direction == "DownRight")
                Cursor.TryMove(1, 1);
        }

        /// <summary>
        /// Multi-key diagonal input. The first orthogonal key pressed becomes the base direction
        /// and does not move yet. A second, perpendicular key then makes the diagonal step, for
        /// example Left held then Up gives UpLeft. Opposite keys and a repeat of the base key do
        /// nothing.
        /// </summary>
        public void MovePlayerTry(KeyEvent _event, int key, object info)
        {
            var dir = (string)info;
            // Diagonal bindings are ignored in this mode; diagonals come only from pairs of
            // orthogonal keys.
            if (dir == "UpRight" || dir == "UpLeft" || dir == "DownRight" || dir == "DownLeft")
                return;
            // The binding name must equal a Direction member name, because it is parsed into the
            // enum.
            if (BaseDir == null)
            {
                BaseDir = (Direction)Enum.Parse(typeof(Direction), dir);
                HasMovedDiagonally = false;
                return;
            }
            else if (!(
                (BaseDir == Direction.Left && dir == "Right") ||
                (BaseDir == Direction.Right && dir == "Left") ||
                (BaseDir == Direction.Up && dir == "Down") ||
                (BaseDir == Direction.Down && dir == "Up")
                ))
            {
                // Stays null unless the second key is perpendicular, so only those pairs move the
                // player.
                Direction? newdir = null;
                if (BaseDir == Direction.Left && dir == "Up")
                {
                    newdir = Direction.UpLeft;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Left && dir == "Down")
                {
                    newdir = Direction.DownLeft;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Up && dir == "Left")
                {
                    newdir = Direction.UpLeft;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Up && dir == "Right")
                {
                    newdir = Direction.UpRight;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Right && dir == "Up")
                {
                    newdir = Direction.UpRight;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Right && dir == "Down")
                {
                    newdir = Direction.DownRight;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Down && dir == "Left")
                {
                    newdir = Direction.DownLeft;
                    HasMovedDiagonally = true;
                }
                else if (BaseDir == Direction.Down && dir == "Right")
                {
                    newdir = Direction.DownRight;
                    HasMovedDiagonally = true;
                }
                // Each extra perpendicular press while the base key is held makes another diagonal
                // step.
                if (newdir != null)
                    MovePlayer(_event, key, newdir.Value.ToStringInvariant());
            }
        }

        /// <summary>
        /// On release of the base key, the player steps in the base direction only if no diagonal
        /// was made while it was held. The base is then cleared either way. Releasing the other key
        /// does nothing, because its name does not match the base direction.
        /// </summary>
        public void MovePlayerEnd(KeyEvent _event, int key, object info)
        {
            if (info is string && (string)info == (BaseDir != null ? BaseDir.Value.ToStringInvariant() : ""))
            {
                if (!HasMovedDiagonally)
                    MovePlayer(_event, key, info);
                BaseDir = null;
            }
        }

        /// <summary>
        /// Moves the player mobile in the named direction. A collision either attacks the bumped
        /// mobile, when AttackOnBump is set, or plays a bump sound without spending the turn. A
        /// successful move either takes the stairs under the player or ends the turn.
        /// </summary>
        public void MovePlayer(KeyEvent _event, int key, object info)
        {
            var dir = (string)info;
            // Starts non-null, so an unrecognised direction name is handled like a bump.
            dynamic collideObj = true;

            if (dir == "Down")
                collideObj = Level.MovePlayer(Direction.Down);
            else if (dir == "Up")
                collideObj = Level.MovePlayer(Direction.Up);
            else if (dir == "Right")
                collideObj = Level.MovePlayer(Direction.Right);
            else if (dir == "Left")
                collideObj = Level.MovePlayer(Direction.Left);
            else if (dir == "UpLeft")
                collideObj = Level.MovePlayer(Direction.UpLeft);
            else if (dir == "UpRight")
                collideObj = Level.MovePlayer(Direction.UpRight);
            else if (dir == "DownLeft")
                collideObj = Level.MovePlayer(Direction.DownLeft);
            else if (dir == "DownRight")
                collideObj = Level.MovePlayer(Direction.DownRight);            

            // Level.MovePlayer returns null when the move succeeded, and otherwise what blocked
            // it.
            if (collideObj != null)
            {
                // Bumping sets up the cursor as if the player had targeted the mobile, with no
                // skill, and records it as the last target, then runs the usual Attack path.
                if (collideObj is Mobile && AttackOnBump)
                {
                    Mobile target = (Mobile)collideObj;
                    Cursor.X = target.X;
                    Cursor.Y = target.Y;
                    Cursor.Skill = null;
                    SetLastTarget(target);
                    Attack();
                }
                else
                    Engine.PlaySound(Content.GetSound("bump"));
                return;
            }

            // Stairs are checked on the tile the player has just moved onto. Taking stairs calls
            // ClimbStairs instead of EndTurn.
            var standingOn = Level.GetTile(Engine.Player.Mobile.X, Engine.Player.Mobile.Y);
            if (standingOn.Type == TileType.StairsDown || standingOn.Type == TileType.StairsUp)
                ClimbStairs(standingOn.Type);
            else
              EndTurn();
        }

        /// <summary>
        /// The handler bound to every movement key. The current mode decides what moves. Menus
        /// always move their cursor, and the options screen stops there. Every other mode waits for
        /// the player's turn, then moves the target cursor, the pane cursor or the player.
        /// </summary>
        public void Move(KeyEvent _event, int key, object info)
        {
            // There is no return after the menu branch, so execution goes on to the checks below
            // and stops at the test for a mode other than Default.
            if (Mode == Mode.MainMenu || Mode == Mode.InGameMenu)
                UI.MainMenu.MoveCursor(_event, key, info);
            else if (Mode == Mode.Options)
            {
                UI.Options.MoveCursor(_event, key, info);
                return;
            }

            // While mobiles act, gameplay cursors and the player ignore movement keys.
            if (!PlayersTurn)
                return;
            if (Mode == Mode.Target)
                MoveCursor(_event, key, info);
            else if (Mode == Mode.SkillPane)
                UI.SkillPane.MoveCursor(_event, key, info);
            else if (Mode == Mode.StatsPane)
            {
                // The stats pane cursor moves only while stat points are left to spend; the form
                // pane cursor likewise needs form points.
                if (Engine.Player.StatPoints > 0)
                    UI.StatsPane.MoveCursor(_event, key, info);
            }
            else if (Mode == Mode.FormPane)
            {
                if (Engine.Player.GetFormPoints() > 0)
                    UI.FormPane.MoveCursor(_event, key, info);
            }
            else if (Mode == Mode.Possession)
                UI.PossessPane.MoveCursor(_event, key, info);
            else if (Mode != Mode.Default)
                return;
            else if (MultiKeyDiagonals)
                MovePlayerTry(_event, key, info);
            else
                MovePlayer(_event, key, info);
        }

        /// <summary>
        /// Changes floor. It bumps the floor number, generates the floor the first time it is
        /// reached, and moves the player mobile, the death event handler and the level renderer
        /// from the old level to the new one. The player arrives on the opposite stairs.
        /// </summary>
        public void ClimbStairs(TileType type)
        {
            if (type == TileType.StairsDown)
            {
                Engine.Player.Floor++;
                // ExploredFloors only grows. Going down from floor 3 to 4 with 6 explored keeps it
                // at 6, and going to 7 raises it to 7.
                Engine.Player.ExploredFloors = Math.Max(Engine.Player.Floor, Engine.Player.ExploredFloors);
            }
            else
                Engine.Player.Floor--;

            // Levels holds floors 1 to Count, so a floor number above Count is new. For example,
            // with 2 floors stored, going down to 3 generates floor 3, appends it and registers it
            // with the save.
            if (Levels.Count < Engine.Player.Floor)
            {
                var newLevel = Level.Generate(Engine.RoomSize, Engine.FloorWidth, Engine.FloorHeight, Level.MaxHazard, false, Engine.Player.Floor);
                Levels.Add(newLevel);
                Save.AddFloor(newLevel);
            }

            // The old level is detached before switching, so its renderer stops drawing and its
            // deaths no longer reach MobileDied.
            Renderer.Renderables.Remove(Level.Renderer);
            Level.OnMobileDeath -= MobileDied;
            Engine.Player.Mobile.CleanUp();

            // Floor numbers start at 1 and list indices at 0.
            Level = Levels[Engine.Player.Floor - 1];
            Level.AddMobile(Engine.Player.Mobile);
            Level.Track(Engine.Player.Mobile);
            Mobiles = new List<Mobile>(Level.Mobiles.Values);
            Level.OnMobileDeath += MobileDied;
            Renderer.Renderables.Insert(0, Level.Renderer);

            // Going down places the player on the new floor's up stairs, and going up on its down
            // stairs.
            if (type == TileType.StairsDown)
                Engine.Player.Mobile.MoveTo(Level.StairsUp.X, Level.StairsUp.Y);
            else
                Engine.Player.Mobile.MoveTo(Level.StairsDown.X, Level.StairsDown.Y);
            UI.BottomPane.Floor = Engine.Player.Floor;
        }

        /// <summary>
        /// Hands control to the mobiles. It snapshots the level's current mobiles as the queue for
        /// this AI phase. Update then switches the mode from EndTurn to AI.
        /// </summary>
        public void EndTurn()
        {
            PlayersTurn = false;
            // This is a copy, so mobiles added during the phase wait until the next turn.
            Mobiles = new List<Mobile>(Level.Mobiles.Values);
            MoveElapsed = 0;
            Mode = Mode.EndTurn;
        }

        /// <summary>
        /// Returns control to the player. It restores SP, updates every mobile's status, warns when
        /// the player is poisoned, and autosaves the floor and the player in one transaction.
        /// </summary>
        public void BeginTurn()
        {
            // Once the player mobile is dead, PlayersTurn stays false, so the player never gets
            // control back this way.
            if (Engine.Player.Mobile.Dead)
            {
                return;
            }
            PlayersTurn = true;
            Engine.Player.RegenSp();
            MoveElapsed = 0;
            Mode = Mode.Default;
            // Iterates over a copied list, so changes made to Level.Mobiles during UpdateStatus do
            // not break the loop.
            foreach (var mob in Level.Mobiles.Values.ToList())
                mob.UpdateStatus();
            if (Engine.Player.Mobile.HasCondition("Poison"))
            {
                Engine.PlaySound(Content.GetSound("envenom"));
                Engine.Log("Poisoned!");
            }

            // The save is written only while it is open. After a final death MobileDied closes it,
            // and this step is skipped.
            Engine.Player.Save();
            if (Save != null && !Save.Closed)
            {
                Save.Begin();
                Save.SaveFloor(Level);
                Save.SavePlayer(Engine.Player);
                Save.Commit();
            }
        }

        /// <summary>
        /// Level death handler. When the player's form dies as an imp, the run ends. When any other
        /// form dies, the player drops back to an imp on the same tile. When the player kills a
        /// mobile, the player gains experience and is offered possession if the mobile has the
        /// Vessel condition.
        /// </summary>
        public void MobileDied(Mobile mob, Mobile source)
        {
            if (mob == Engine.Player.Mobile)
            {
                Engine.Log("Your form has dissipated");
                // Only the imp form can end the game. The save is closed and its file deleted, so
                // it cannot be loaded.
                if (Engine.Player.Mobile.GetName() == "Imp")
                {
                    Mode = Mode.Dead;
                    UI.DeathScreen.Show();
                    Save.Close();
                    // A failed delete is retried after 10 ms sleeps, up to 100 times, giving 101
                    // attempts in all. The last failure is rethrown.
                    if (Engine.FileSystem.Exists(SaveFile))
                        for (var i = 0; ; i++)
                        {
                            try
                            {
                                Engine.FileSystem.Delete(SaveFile);
                            }
                            catch
                            {
                                if (i < 100)
                                {
                                    System.Threading.Thread.Sleep(10);
                                    continue;
                                }
                                else
                                    throw;
                            }
                            break;
                        }
                }
                else
                {
                    // The new imp's health mirrors the fraction of health the lost form had left,
                    // with at least 5% and at least 1 point.
                    var imp = new Imp(Engine.Player.Mobile.X, Engine.Player.Mobile.Y);
                    double damagePercent = 0;
                    // For example, a form with 3 of 20 health gives 0.15. With an imp MaxHealth of
                    // 10 that is 1.5, which rounds away from zero to 2. A form at 0 or below uses
                    // 0.05, giving 0.5, which rounds to 1.
                    if (mob.Health > 0)
                        damagePercent = Math.Max(0.05, 1.0 * mob.Health / mob.MaxHealth);
                    else
                        damagePercent = 0.05;
                    Engine.Player.Possess(imp);
                    Level.AddMobile(imp);
                    Level.Track(imp);
                    SetPossessStats(imp);
                    // Health is set after SetPossessStats, because that method recomputes
                    // MaxHealth, which this value scales.
                    imp.Health = Math.Max((int)Math.Round((damagePercent * imp.MaxHealth), MidpointRounding.AwayFromZero), 1);
                }
            }
            else if (source == Engine.Player.Mobile)
            {
                // Kills by anyone other than the player are not logged here and give no
                // experience.
                Engine.Log(string.Format("{0} has died!", mob.GetName()));
                Engine.Player.GainExpFromMobile(mob);
                // The mobile is offered for possession even though it just died.
                if (mob.HasCondition("Vessel"))
                    BeginPossess(mob);
            }
        }

        /// <summary>
        /// Shows the possession choice for a killed mobile. It marks the mobile alive again so it
        /// can be taken over. Confirm, in Possession mode, then calls Possess, and Cancel discards
        /// it.
        /// </summary>
        public void BeginPossess(Mobile target)
        {
            UI.PossessPane.Choice = true;
            Mode = Mode.Possession;
            UI.PossessPane.Show();
            UI.PossessPane.Mob = target;
            target.Dead = false;
        }

        /// <summary>
        /// Computes a possessed form's stats in three layers. Each stat is the player's pool capped
        /// at the form's maximum, plus the player's mastery bonus, plus the points spent on this
        /// form. For example, a Str pool of 8, FormStr 6, MasterStr 1 and a stored form Str of 2
        /// give 6 + 1 + 2 = 9.
        /// </summary>
        public void SetPossessStats(Mobile target)
        {
            target.MaxHealth = Math.Min(Engine.Player.Health, target.FormHealth);
            target.Str = Math.Min(Engine.Player.Str, target.FormStr);
            target.Agi = Math.Min(Engine.Player.Agi, target.FormAgi);
            target.Con = Math.Min(Engine.Player.Con, target.FormCon);
            target.Mag = Math.Min(Engine.Player.Mag, target.FormMag);
            target.Wil = Math.Min(Engine.Player.Wil, target.FormWil);

            // Mastery bonuses are added after the cap, so they can lift a stat above the form's
            // maximum.
            target.MaxHealth += Engine.Player.MasterHealth;
            target.Str += Engine.Player.MasterStr;
            target.Agi += Engine.Player.MasterAgi;
            target.Con += Engine.Player.MasterCon;
            target.Mag += Engine.Player.MasterMag;
            target.Wil += Engine.Player.MasterWil;

            // Form bonuses are looked up by the mobile's name, so all mobiles sharing a name share
            // these points.
            var formData = Engine.Player.GetFormData(target.GetName());
            target.MaxHealth += formData.Health;
            target.Str += formData.Str;
            target.Agi += formData.Agi;
            target.Con += formData.Con;
            target.Mag += formData.Mag;
            target.Wil += formData.Wil;
        }

        /// <summary>
        /// Completes a possession choice. Accepting releases the current body, applies the player's
        /// stats, fully heals the new body, removes its AI and tracks it as the player. Declining
        /// cleans up the offered mobile. Both paths end the player's turn.
        /// </summary>
        public void Possess(Mobile target)
        {
            if (UI.PossessPane.Choice)
            {
                Engine.Log(string.Format("You have possessed {0}.", target.GetName()));
                // The old body is cleaned up before Engine.Player.Possess switches to the new one.
                Engine.Player.Mobile.CleanUp();
                SetPossessStats(target);
                target.Health = target.MaxHealth;
                target.AI = null;
                Engine.Player.Possess(target);
                Level.Track(Engine.Player.Mobile);
            }
            else
            {
                // Declining cleans up the offered mobile, which BeginPossess had marked alive
                // again.
                target.CleanUp();
            }
            UI.PossessPane.Hide();
            Mode = Mode.Default;
            // Possession or refusal costs a turn.
            EndTurn();
        }

        /// <summary>
        /// Called once per platform frame with that frame's events. Key events go to the input
        /// handler. Unless quitting, it then advances the game by the elapsed ticks and renders. On
        /// quit it closes the save, saves the config and returns false.
        /// </summary>
        public bool Run(List<MBClassicEvent> events)
        {

            foreach (MBClassicEvent e in events)
            {
                // Events after a quit event in the same batch are not processed.
                if (e.Type == MBClassicEvent.EventType.Quit)
                {
                    // quit event from the platform's event loop
                    // break out of the loop
                    Quitting = true;
                    break;
                }
                if (e.Type == MBClassicEvent.EventType.KeyDown || e.Type == MBClassicEvent.EventType.KeyUp)
                {
                    // keydown/keyup event

                    KeyEvent _event = e.Type == MBClassicEvent.EventType.KeyDown ? KeyEvent.Down : KeyEvent.Up;
                    // The input handler runs the handler bound to this key and direction. Handlers
                    // only change state; the effects play out in Update.
                    Input.TryHandle(_event, e.Key);
                }
            }
            if (!Quitting)
            {
                // if game is not quitting, calculate elapsed time, perform game updates and draw
                long thisTick = provider.GetTicks();
                // The delta is the time since the previous Run call. Update uses it to time sounds
                // and mobile steps.
                long delta = thisTick - lastTick;
                lastTick = thisTick;

                Update(delta);
                BeginDraw(delta);

                return true; // true indicated platform to keep running the game (the alternative is false, to quit the game)
            }
            else
            {
                // The save is closed on the way out; after a final death it is already closed.
                if (Save != null)
                    Save.Close();
                Config.Save();

                return false; // game indicates it will quit, signal the platform to exit the event loop
            }
        }

        /// <summary>
        /// Adds the frame's elapsed time to the wait and fires the stored callback once the total
        /// passes the sound's length times 1000. For example, a length of 0.4 gives 400, and with
        /// frames of 16 the callback fires on the 26th frame, at 416.
        /// </summary>
        public void WaitOnSound(ISound sound, long elapsed)
        {
            var length = (sound.GetLength() * 1000);
            SoundElapsed += elapsed;
            if (SoundElapsed > length)
            {
                // CurSound is cleared before the callback runs. That lets the callback start
                // another sound through PlaySoundAndWait without the new sound being cleared
                // straight away.
                CurSound = null;
                SoundFunc();
            } 
        }

        /// <summary>
        /// Stores the three percentages and passes each to the provider as a fraction, so 100
        /// becomes 1.0.
        /// </summary>
        public void SetVolume(Tuple<int, int, int> volumes)
        {
            var masterVolume = volumes.Item1;
            var soundVolume = volumes.Item2;
            var musicVolume = volumes.Item3;
            Volume = volumes;
            provider.SetMasterVolume(masterVolume / 100.0);
            provider.SetSoundVolume(soundVolume / 100.0);
            provider.SetMusicVolume(musicVolume / 100.0);
            if (TitleMusic != null && !TitleMusic.Stopped)
                TitleMusic.SetVolume(0, 1);
        }

        /// <summary>
        /// Per-frame update, in a fixed order. It applies live option volumes, updates the music
        /// and damage events, then waits on a blocking sound if one is playing. Otherwise it steps
        /// mobiles during the AI phase. A frame spent in EndTurn mode only moves on to AI.
        /// </summary>
        public void Update(long elapsed)
        {
            // While the options screen is open, slider changes are heard at once instead of only
            // after the screen closes.
            if (Mode == Mode.Options)
                SetVolume(UI.Options.GetVolume());
            if (TitleMusic != null && !TitleMusic.Stopped)
                TitleMusic.SetVolume(0, 1);
            if (Music != null)
            {
                // A damage event is sent whenever health is below a third of the maximum, which
                // happens on every frame while it stays there, or whenever health has dropped
                // since LastHP. With MaxHealth 30 and integer division, the threshold is 10.
                if ((Engine.Player.Mobile != null && Engine.Player.Mobile.Health < Engine.Player.Mobile.MaxHealth / 3) ||
                    Engine.Player.Mobile.Health < LastHP)
                {
                    LastHP = Engine.Player.Mobile.Health;
                    Music.AddEvent(new EventDamage(15));
                }
                Music.Update(elapsed);
            }
            // Sound waits block the turn logic, so mobiles do not act during an attack sound.
            if (CurSound != null)
            {
                WaitOnSound(CurSound, elapsed);
                return;
            }
            // Mobiles act only after EndTurn has been carried through to AI. One mobile step is
            // allowed for each MoveSpeed of elapsed time. For example, with MoveSpeed 50, a frame
            // that brings MoveElapsed to 120 makes two steps and carries 20 over.
            if (!PlayersTurn && Mode != Mode.EndTurn)
            {
                MoveElapsed += elapsed;
                Activity activity = null;

                while (MoveElapsed >= MoveSpeed)
                {
                    MoveElapsed -= MoveSpeed;
                    // Mobiles are popped until one returns an activity or the queue is empty.
                    // activity is kept across steps, so once a mobile returns an activity other
                    // than an attack, the remaining steps in this frame pop no more mobiles.
                    while (activity == null)
                    {
                        var mob = PopMobile();
                        if (mob == null)
                            break;
                        if (!mob.Dead)
                        {
                            var distance = Level.DistanceToPlayer(mob);
                            // Mobiles within RoomSize tiles act and may return an activity.
                            // Mobiles further away, but under 2.5 rooms, update with their result
                            // ignored. Mobiles further still do nothing. With a RoomSize of 10 the
                            // outer limit is 25.
                            if (distance < (Engine.RoomSize * 5) / 2) //2.5 screens away
                            {
                                if (distance > Engine.RoomSize)
                                {
                                    mob.Update();
                                }
                                else
                                {
                                    activity = mob.Update();
                                }
                            }
                        }
                    }
                    // An attack blocks the phase. MobileAttack starts a sound, and the remaining
                    // mobiles wait in the queue until it resolves.
                    if (activity != null && activity.Type == ActivityType.Attack)
                    {
                        MobileAttack(activity);
                        return;
                    }
                }
                // The player's turn starts only once the queue is empty, and never while an attack
                // is pending.
                if (Mobiles.Count == 0)
                    BeginTurn();
            }
            // This runs after the AI block, so a frame that begins in EndTurn steps no mobiles.
            // They start acting on the next frame.
            if (Mode == Mode.EndTurn)
                Mode = Mode.AI;
        }

        /// <summary>
        /// Takes mobiles from the front of the queue, so they act in the order of the snapshot
        /// taken by EndTurn. It returns null when the queue is empty.
        /// </summary>
        public Mobile PopMobile()
        {
            if (Mobiles.Count > 0)
                return Mobiles.Pop(0);
            return null;
        }

        /// <summary>
        /// The elapsed time is not used here; the renderer draws the current state.
        /// </summary>
        public void BeginDraw(long elapsed)
        {
            Renderer.Render();
        }

        /// <summary>
        /// Called by the renderer as one of its renderables. While targeting, it draws the reticule
        /// at the cursor tile, converted to screen position by the level camera.
        /// </summary>
        public override void Render(ISurface screen)
        {
            if (Cursor.Visible)
            {
                POINT position = Level.Renderer.Camera.Translate(Cursor.X, Cursor.Y);
                screen.Blit(Content.GetImage("reticule"), position);
            }
        }
    }
}
