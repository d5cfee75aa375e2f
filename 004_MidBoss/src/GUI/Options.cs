/*
 * Builds the options menu in one fixed order of steps. Every visible and hidden option is
 * registered with a default, the menu is ordered, and then Load reads options.xml over those
 * defaults. Options given an apply action are kept in appliers as well. Each such action runs when
 * its option changes and again, for all of them, after every Load, which is how the saved values
 * reach Engine and the Manager. The other members read key bindings for display, rebind the
 * direction keys, and manage the graphics filter, whose list grows as retro modes are unlocked and
 * is saved each time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidBoss.Graphics;
using MidBoss.GUI.TutorialMessages;

namespace MidBoss.GUI
{
	/// <summary>
	/// The game's options screen over the framework's <see cref="OptionsMenu"/>: the settings that
	/// Engine and the Manager read, the key bindings of <see cref="InputTypes"/>, and options.xml
	/// in the user files folder that keeps them between runs.
	/// </summary>
	public static class Options
	{
		public const string FileName = "options.xml";
		/// <summary>
		/// These are the smallest resolution offered, passed to ResolutionOption at creation and
		/// when the monitor changes.
		/// </summary>
		public const int MinimumWidth = 800;
		public const int MinimumHeight = 480;

		/// <summary>Display names of the graphics filters, besides "None"; "Pen & Paper" is the sketch filter.</summary>
		private static readonly Dictionary<string, RetroMode> retroModes = new Dictionary<string, RetroMode>
		{
			{ "GB", RetroMode.GB },
			{ "EGA", RetroMode.EGA },
			{ "C64", RetroMode.C64 },
			{ "Apple II", RetroMode.Apple2 },
			{ "Commodore VIC-20", RetroMode.Vic20 },
			{ "CGA Mode 4-1 Hi", RetroMode.CGAM4Palette1HighIntensity },
			{ "CGA Mode 4-1 Lo", RetroMode.CGAM4Palette1LowIntensity },
			{ "CGA Mode 4-2 Hi", RetroMode.CGAM4Palette2HighIntensity },
			{ "CGA Mode 4-2 Lo", RetroMode.CGAM4Palette2LowIntensity },
			{ "CGA Mode 5 Hi", RetroMode.CGAM5HighIntensity },
			{ "CGA Mode 5 Lo", RetroMode.CGAM5LowIntensity },
		};
		/// <summary>
		/// Always the first filter choice. Sketch is kept apart from retroModes because it sets its
		/// own filter rather than a retro mode.
		/// </summary>
		private const string NoFilter = "None";
		private const string SketchFilter = "Pen & Paper";

		/// <summary>
		/// Each choice maps to the multiplier stored in Engine.AttackAnimSpeed.
		/// </summary>
		private static readonly Dictionary<string, double> animationSpeeds = new Dictionary<string, double>
		{
			{ "Normal", 1 },
			{ "25% Faster", 1.25 },
			{ "50% Faster", 1.5 },
			{ "Twice as fast", 2 },
		};

		/// <summary>Settings pushed into the game each time the options are loaded.</summary>
		private static readonly List<KeyValuePair<GameOption, Action<GameOption>>> appliers = new List<KeyValuePair<GameOption, Action<GameOption>>>();

		/// <summary>
		/// Kept so that AddRetroMode and HasRetroMode can reach the filter's list of choices after
		/// creation.
		/// </summary>
		private static GameOption<string> filterOption;

		/// <summary>Raised when the graphics filter changes (levels redraw their chunks).</summary>
		public static event Action OnRetroModeChanged;

		public static OptionsMenu Menu { get; private set; }

		public static Manager Manager { get; private set; }

		public static ResolutionOption Resolution { get; private set; }

		public static WindowModeOption Fullscreen { get; private set; }

		public static GameOption<bool> Vsync { get; private set; }

		/// <summary>
		/// The file sits in the engine's options folder under the fixed name options.xml.
		/// </summary>
		public static string FilePath
		{
			get { return Path.Combine(Engine.GetOptionsPath(), FileName); }
		}

		#region Creation

		/// <summary>
		/// Creates the options screen with every option at its default, then loads options.xml over it.
		/// </summary>
		public static void CreateMenu(GUIManager gui, ContentManagerEx content, Manager manager, KeybindHandler keybindRequested, Point desktopResolution, IEnumerable<string> unlockedRetroModes)
		{
			Manager = manager;
			// Emptied so that a rebuilt menu does not also push the options of the previous one.
			appliers.Clear();
			Font font = gui.DefaultFont;
			Menu = new OptionsMenu(
				typeof(InputTypes), font, Color.Black,
				content.LoadTexture("widgets/scrollbutton"),
				content.LoadTexture("widgets/checkon"), content.LoadTexture("widgets/checkoff"),
				content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"),
				keybindRequested, 0, 0, 600, 420, new Padding(8));
			Menu.ToolTipOpacity = Engine.ToolTipOpacity;

			AddGameplayOptions();
			AddInterfaceOptions(manager);
			AddGraphicsOptions(manager, desktopResolution, unlockedRetroModes);
			AddAudioOptions();
			AddHiddenOptions();
			AddKeybinds();
			// The menu is ordered only after all options are in, and Load must come after this so
			// that every applier already exists.
			Menu.Reorder();

			Load();
		}

		private static T Add<T>(T option, Action<GameOption> apply) where T : GameOption
		{
			// Registers the action twice over: for changes made in the menu, and for the bulk pass
			// at the end of Load.
			option.OnChange += o => apply(o);
			appliers.Add(new KeyValuePair<GameOption, Action<GameOption>>(option, apply));
			Menu.AddOption(option);
			return option;
		}

		private static void Bool(string category, string key, bool value, Action<bool> apply, string description = null)
		{
			Add(new GameOption<bool>(key, key, value, null, null, description, null, category), o => apply((bool)o.Value));
		}

		private static void Double(string category, string key, double value, double min, double max, Action<double> apply, string description = null)
		{
			Add(new GameOption<double>(key, key, value, null, min, max, null, description, 2, category), o => apply((double)o.Value));
		}

		private static void Choice(string category, string key, List<string> choices, string value, Action<string> apply, string description = null)
		{
			Add(new GameOption<string>(key, key, value, null, choices, description, null, category), o => apply((string)o.Value));
		}

		/// <summary>
		/// Hidden options are not shown in the menu. Those without an apply action only hold a
		/// value for other code to read through Menu.HiddenOptions.
		/// </summary>
		private static void Hidden<T>(string key, T value, Action<T> apply = null)
		{
			var option = new GameOption<T>(key, key, value, null);
			Menu.HiddenOptions[key] = option;
			if (apply != null)
			{
				option.OnChange += o => apply((T)o.Value);
				appliers.Add(new KeyValuePair<GameOption, Action<GameOption>>(option, o => apply((T)o.Value)));
			}
		}

		private static void AddGameplayOptions()
		{
			const string c = "Gameplay";
			// The choices are the enum's names and are parsed back with Enum.Parse, so a choice's
			// text must equal an enum name.
			Choice(c, "Experience level", Enum.GetNames(typeof(ExperienceLevel)).ToList(), ExperienceLevel.Intermediate.ToStringInvariant(),
				v => Engine.Experience = (ExperienceLevel)Enum.Parse(typeof(ExperienceLevel), v),
				"Which tutorial messages and reminders Mid gives");
			// The range is bounded by the engine's minimum and maximum durations, in seconds.
			Double(c, "Movement duration", Engine.DefaultMoveDuration, Engine.MinimumMoveDuration, Engine.MaximumMoveDuration,
				v => Engine.MoveDuration = TimeSpan.FromSeconds(v), "Seconds a step takes");
			Double(c, "Turn delay", Engine.DefaultTurnDelay, 0, 0.5,
				v => Engine.TurnDelay = TimeSpan.FromSeconds(v), "Seconds between creatures' turns");
			// The lookup needs the value to be one of the animationSpeeds keys.
			Choice(c, "Animation speed", animationSpeeds.Keys.ToList(), "Normal", v => Engine.AttackAnimSpeed = animationSpeeds[v]);
			Bool(c, "Tutorial messages", true, v => Tutorial.Enabled = v, "Mid explains things the first time they happen");
			Bool(c, "Pause for non-aggro creatures", true, v => Engine.PauseNonAggro = v, "Wait for creatures that are not after you to move");
			Bool(c, "Delay on pass", false, v => Engine.DelayOnPass = v);
			Bool(c, "Multi-key diagonals", true, v => Engine.MultiKeyDiagonals = v, "Move diagonally by pressing two directions together");
			Bool(c, "Mouse movement", true, v => Engine.MouseMovement = v);
			Bool(c, "Move animations", true, v => Engine.MoveAnimations = v);
			Bool(c, "Other animations", true, v => Engine.OtherAnimations = v);
			Bool(c, "Instant moves", false, v => Engine.InstantMoves = v);
			Bool(c, "Hitstop", true, v => Engine.Hitstop = v, "Freeze for a moment on heavy hits");
			Bool(c, "Possess when not damaged by you", true, v => Engine.PossessIfNotPlayerDamaged = v);
			Bool(c, "Show mastery prompt", true, v => Engine.ShowMasterPrompt = v);
			Bool(c, "Prioritize creatures when targeting", true, v => Engine.PrioritizeMobilesKbTargeting = v);
			Bool(c, "Randomize potion colors", true, v => Engine.RandomizePotionColors = v);
			Bool(c, "Randomize potion labels", true, v => Engine.RandomizePotionLabels = v);
			Bool(c, "Potion discovery", true, v => Engine.PotionDiscovery = v);
		}

		private static void AddInterfaceOptions(Manager manager)
		{
			const string c = "Interface";
			Bool(c, "Show key binds", true, v => Engine.ShowKeyBinds = v);
			Bool(c, "Show controls overlay", true, v => Engine.ShowControlOverlay = v);
			Bool(c, "Show potion labels", true, v => Engine.ShowPotionLabels = v);
			Bool(c, "Onscreen healthbars", true, v => Engine.OnscreenHealthbars = v);
			Bool(c, "Onscreen player healthbar", true, v => Engine.OnscreenPlayerHealthbar = v);
			Bool(c, "Show damage particles", true, v => Engine.ShowDamageParticles = v);
			Bool(c, "Show status particles", true, v => Engine.ShowProcDebuffParticles = v);
			Bool(c, "Show mouse tile", true, v => Engine.ShowMouseTile = v);
			// The option is worded positively while the engine flag is negative, so the value is
			// inverted. Window glow, camera tracking and the flash step sound work the same way.
			Bool(c, "Bar tooltips", true, v => Engine.DisableBarToolTips = !v);
			Bool(c, "Compare quick item shortcuts", false, v => Engine.CompareItemShortcutItems = v);
			Double(c, "Tooltip opacity", 0.85, 0.3, 1, v => Engine.ToolTipOpacity = (float)v);
			Double(c, "Minimap opacity", 0.6, 0.1, 1, v => Engine.MinimapOpacity = (float)v);
			// An integer option, from 0 to 64 pixels.
			Add(new GameOption<int>("Interface margin", "Interface margin", 0, null, 0, 64, null, "Pixels kept clear at the screen's edges", null, c),
				o => Engine.GuiMargin = (int)o.Value);
			Double(c, "Notification time", 2.5, 0.5, 10, v => Engine.NotificationPause = TimeSpan.FromSeconds(v));
			Choice(c, "Color profile", new List<string> { "Standard", "Tritanopia" }, "Standard",
				v => Engine.Colors = v == "Tritanopia" ? new Tritanopia() : new ColorProfile());
			Bool(c, "Window glow", true, v => Engine.DisableWindowGlow = !v);
			Bool(c, "Show FPS", false, v => manager.ShowFps = v);
			Bool(c, "Cursor in screenshots", false, v => Engine.ScreenshotCursor = v);
			Bool(c, "PNG screenshots", false, v => Engine.SetPngScreenshots(v, manager), "Lossless screenshots instead of JPEG");
			// Read from options.xml by the Manager when the game starts
			Menu.AddOption(new GameOption<bool>("High contrast font", "High contrast font", false, null, null, "Takes effect on restart", null, c));
			// Like the option above it, this has no apply action, so the value is only stored and
			// saved.
			Menu.AddOption(new GameOption<bool>("Use old font", "Use old font", false, null, null, "Takes effect on restart", null, c));
		}

		private static void AddGraphicsOptions(Manager manager, Point desktopResolution, IEnumerable<string> unlockedRetroModes)
		{
			const string c = "Graphics";
			// Any change to the window mode, resolution or vsync reapplies the display through the
			// Manager.
			Fullscreen = new WindowModeOption("Window mode", "Windowed", o => manager.ChangeDisplayOptions(), new List<string> { "Windowed", "Fullscreen", "Borderless" }) { Category = c };
			// 720p, or the desktop's own size where the desktop is smaller (windows offer no size beyond it)
			Point defaultResolution = Engine.DefaultResolution.X <= desktopResolution.X && Engine.DefaultResolution.Y <= desktopResolution.Y
				? Engine.DefaultResolution : desktopResolution;
			Resolution = new ResolutionOption("Resolution", manager.GraphicsDevice, defaultResolution, desktopResolution, Fullscreen,
				MinimumWidth, MinimumHeight, o => manager.ChangeDisplayOptions()) { Category = c };
			// The two options are linked both ways: Resolution got Fullscreen in its constructor,
			// and Fullscreen gets Resolution here.
			Fullscreen.ResolutionOption = Resolution;
			Menu.AddOption(Fullscreen);
			Menu.AddOption(Resolution);
			Vsync = new GameOption<bool>("Vsync", "Vsync", true, o => manager.ChangeDisplayOptions(), null, null, null, c);
			Menu.AddOption(Vsync);

			var filters = new List<string> { NoFilter };
			// Only names that are display keys of retroModes, or the sketch name, survive. A null
			// list offers "None" alone.
			filters.AddRange((unlockedRetroModes ?? Enumerable.Empty<string>()).Where(m => m == SketchFilter || retroModes.ContainsKey(m)));
			filterOption = Add(new GameOption<string>("Graphics filter", "Graphics filter", NoFilter, null, filters, "Retro modes unlocked with odd looking potions", null, c),
				o => SwitchRetroMode((string)o.Value));
			Double(c, "Gamma", 1, 0.5, 2, v => Engine.Gamma.Factor = (float)v);
			Double(c, "Screen shake", 1, 0, 2, v => Engine.ScreenShakeScalar = (float)v);
			Bool(c, "Camera follows attacks", true, v => Engine.DisableAttackCameraTracking = !v);
			Bool(c, "Queasy safe mode", false, v => Engine.QueasySafeMode = v, "Less flashing and camera motion");
			Bool(c, "Smooth shadows", true, v => manager.SmoothShadows = v);
			Bool(c, "Smooth scaling", true, v => Engine.UseTBScale2x = v, "Smooth the picture when it is scaled up");
			Bool(c, "Pixel perfect rotation", false, v => Engine.PixelPerfectRotation = v);
			// The default comes from the engine's current value, within 256 to 8192.
			Add(new GameOption<int>("Max particles", "Max particles", Engine.MaxParticles, null, 256, 8192, null, null, null, c),
				o => Engine.MaxParticles = (int)o.Value);
		}

		private static void AddAudioOptions()
		{
			const string c = "Audio";
			Double(c, "Master volume", 1, 0, 1, v => SoundManager.MasterVolume = (float)v);
			Double(c, "Sound volume", 1, 0, 1, v => Engine.SfxManager.Volume = (float)v);
			Double(c, "Music volume", 0.8, 0, 1, v => Engine.MusicManager.Volume = (float)v);
			Bool(c, "Flash step sound", true, v => Engine.DisableFlashStepSound = !v);
		}

		private static void AddHiddenOptions()
		{
			Hidden("Show experience prompt", true, v => Engine.ShowExperiencePrompt = v);
			Hidden("Show control orientation picker", true, v => Engine.ShowOrientationPicker = v);
			Hidden("Show welcome message", true, v => Engine.ShowWelcomeMessage = v);
			// Stored only, with -1 as the default before any monitor has been recorded.
			// AdapterChanged writes it.
			Hidden("Monitor index", -1);
			Hidden("Migrated files", true);
			// Load fills this in on a first run, when the engine has a version.
			Hidden("Current version", "");
			Hidden("Player name", "");
			Hidden("Equip stats collapsed", false);
			Hidden("Item labels toggled", false);
		}

		private static ButtonOrKey K(Keys key)
		{
			return new ButtonOrKey(key);
		}

		private static void AddKeybinds()
		{
			const string c = "Controls";
			// Slot 0 holds the first key and slot 1 the second. RebindControls rewrites the
			// directions in those same slots.
			Menu.AddKeybind(new Keybind(InputTypes.Up, "Move up", c, K(Keys.W), K(Keys.NumPad8)));
			Menu.AddKeybind(new Keybind(InputTypes.Down, "Move down", c, K(Keys.S), K(Keys.NumPad2)));
			Menu.AddKeybind(new Keybind(InputTypes.Left, "Move left", c, K(Keys.A), K(Keys.NumPad4)));
			Menu.AddKeybind(new Keybind(InputTypes.Right, "Move right", c, K(Keys.D), K(Keys.NumPad6)));
			Menu.AddKeybind(new Keybind(InputTypes.UpLeft, "Move up left", c, K(Keys.Q), K(Keys.NumPad7)));
			Menu.AddKeybind(new Keybind(InputTypes.UpRight, "Move up right", c, K(Keys.E), K(Keys.NumPad9)));
			Menu.AddKeybind(new Keybind(InputTypes.DownLeft, "Move down left", c, K(Keys.Z), K(Keys.NumPad1)));
			Menu.AddKeybind(new Keybind(InputTypes.DownRight, "Move down right", c, K(Keys.C), K(Keys.NumPad3)));
			Menu.AddKeybind(new Keybind(InputTypes.Pass, "Wait", c, K(Keys.Space), K(Keys.NumPad5)));
			Menu.AddKeybind(new Keybind(InputTypes.Rest, "Rest", c, K(Keys.R)));
			Menu.AddKeybind(new Keybind(InputTypes.FastTravel, "Fast travel", c, K(Keys.T)));
			Menu.AddKeybind(new Keybind(InputTypes.PreviewMoveHold, "Preview move (hold)", c, K(Keys.LeftShift)));
			// Added with no default key, so it does nothing until the player binds one.
			Menu.AddKeybind(new Keybind(InputTypes.PreviewMoveToggle, "Preview move (toggle)", c));
			Menu.AddKeybind(new Keybind(InputTypes.Confirm, "Confirm", c, K(Keys.Enter)));
			// Enter is bound both here and to Confirm.
			Menu.AddKeybind(new Keybind(InputTypes.ConfirmTarget, "Confirm target", c, K(Keys.Enter), K(Keys.F)));
			Menu.AddKeybind(new Keybind(InputTypes.CancelTarget, "Cancel target", c, K(Keys.Back)));
			Menu.AddKeybind(new Keybind(InputTypes.Possess, "Possess", c, K(Keys.X)));
			Menu.AddKeybind(new Keybind(InputTypes.Depossess, "Depossess", c, K(Keys.B)));
			Menu.AddKeybind(new Keybind(InputTypes.DrainSoul, "Drain soul", c, K(Keys.H)));
			// Twelve keys in order for Ability1 to Ability12. InputTypes.Ability1 + i needs those
			// enum values to be consecutive.
			Keys[] abilityKeys = { Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0, Keys.OemMinus, Keys.OemPlus };
			for (int i = 0; i < abilityKeys.Length; i++)
			{
				Menu.AddKeybind(new Keybind(InputTypes.Ability1 + i, "Ability " + (i + 1).ToStringInvariant(), c, K(abilityKeys[i])));
			}
			Menu.AddKeybind(new Keybind(InputTypes.PickupDrop, "Pick up / drop", c, K(Keys.G)));
			Menu.AddKeybind(new Keybind(InputTypes.UseEquip, "Use / equip", c, K(Keys.U)));
			Menu.AddKeybind(new Keybind(InputTypes.Favorite, "Favorite item", c, K(Keys.J)));
			Menu.AddKeybind(new Keybind(InputTypes.Salvage, "Salvage item", c, K(Keys.Delete)));
			Menu.AddKeybind(new Keybind(InputTypes.QuickItemHold, "Quick items (hold)", c, K(Keys.LeftControl)));
			Menu.AddKeybind(new Keybind(InputTypes.QuickItemSequence, "Quick items (sequence)", c));
			Menu.AddKeybind(new Keybind(InputTypes.ItemLabelsHold, "Item labels (hold)", c, K(Keys.LeftAlt)));
			Menu.AddKeybind(new Keybind(InputTypes.ItemLabelsToggle, "Item labels (toggle)", c, K(Keys.Tab)));
			Menu.AddKeybind(new Keybind(InputTypes.ToggleMap, "Map", c, K(Keys.M)));
			Menu.AddKeybind(new Keybind(InputTypes.StatusWindow, "Attributes", c, K(Keys.V)));
			Menu.AddKeybind(new Keybind(InputTypes.FormsWindow, "Forms", c, K(Keys.K)));
			Menu.AddKeybind(new Keybind(InputTypes.EquipWindow, "Items", c, K(Keys.I)));
			Menu.AddKeybind(new Keybind(InputTypes.Screenshot, "Screenshot", c, K(Keys.F12)));
		}

		#endregion

		#region Loading and saving

		/// <summary>
		/// Reads options.xml into the menu and hands every setting to the game. A missing file keeps the
		/// defaults (first run); an unreadable one is logged and keeps the values the menu had.
		/// </summary>
		public static void Load()
		{
			string path = FilePath;
			// The flag is left on Engine for the rest of startup to read.
			Engine.NoOptionsFileFound = !File.Exists(path);
			if (Engine.NoOptionsFileFound)
			{
				Log.WriteLine("No options file, using defaults");
				if (Engine.Version != null)
				{
					// Records the running version on a first run.
					Menu.HiddenOptions["Current version"].Value = Engine.Version.ToStringInvariant();
				}
			}
			else
			{
				try
				{
					Menu.LoadFromFile(path);
				}
				catch (Exception ex)
				{
					Log.WriteLine(LogType.Error, "Could not read " + path + ", options left as they were: " + ex.Message);
				}
			}
			// Runs whether or not the file loaded, pushing whatever the menu now holds, whether
			// defaults, loaded values or earlier values, into the game.
			foreach (var pair in appliers)
			{
				pair.Value(pair.Key);
			}
		}

		public static void Save()
		{
			try
			{
				// Failures are logged and not thrown, so a failed save leaves the game running.
				Menu.SaveToFile(FilePath);
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, "Could not save " + FilePath + ": " + ex.Message);
			}
		}

		#endregion

		#region Key bindings

		public static ReadOnlyCollection<ButtonOrKey> GetBindings(InputTypes type)
		{
			return Menu.GetBindings(type);
		}

		/// <summary>
		/// The short text of the first key bound to an input, or "" when none is.
		/// </summary>
		public static string GetBindText(InputTypes type)
		{
			// Takes the first binding that is not empty, so an empty first slot falls through to
			// the second.
			var bind = GetBindings(type).FirstOrDefault(b => !b.IsEmpty);
			return bind.IsEmpty ? "" : bind.ToString(true, true);
		}

		/// <summary>
		/// Shows the first key bound to an input on an onscreen button.
		/// </summary>
		public static void SetOnscreenButtonBinding(OnscreenButton button, InputTypes type)
		{
			var bind = GetBindings(type).FirstOrDefault(b => !b.IsEmpty);
			if (bind.IsEmpty)
			{
				button.BindText = "";
			}
			else
			{
				button.Binding = bind;
			}
		}

		/// <summary>
		/// Binds the eight directions to WASD/QEZC and the numpad, as seen on screen (screenspace) or
		/// turned an eighth so that W moves up-right in the world, then saves.
		/// </summary>
		public static void RebindControls(bool screenspace)
		{
			// The directions go clockwise from Up, and both key arrays follow the same order, so
			// one index gives a matching key.
			InputTypes[] directions = { InputTypes.Up, InputTypes.UpRight, InputTypes.Right, InputTypes.DownRight, InputTypes.Down, InputTypes.DownLeft, InputTypes.Left, InputTypes.UpLeft };
			Keys[] letters = { Keys.W, Keys.E, Keys.D, Keys.C, Keys.S, Keys.Z, Keys.A, Keys.Q };
			Keys[] numpad = { Keys.NumPad8, Keys.NumPad9, Keys.NumPad6, Keys.NumPad3, Keys.NumPad2, Keys.NumPad1, Keys.NumPad4, Keys.NumPad7 };
			// A turn of 7 shifts each key one step back. UpRight (i = 1) gets key 0, W, and Up (i
			// = 0) gets key 7, Q.
			int turn = screenspace ? 0 : 7;
			for (int i = 0; i < directions.Length; i++)
			{
				int key = (i + turn) % directions.Length;
				Menu.ChangeKeybind(directions[i], 0, K(letters[key]));
				Menu.ChangeKeybind(directions[i], 1, K(numpad[key]));
			}
			// Saved at once so the new layout lasts past this run.
			Save();
		}

		#endregion

		#region Display

		/// <summary>
		/// The window moved to another monitor: offer that monitor's resolutions and remember it.
		/// </summary>
		public static void AdapterChanged(Point desktopResolution)
		{
			Resolution.SetDisplayModes(Manager.GraphicsDevice, desktopResolution, MinimumWidth, MinimumHeight);
			// Stores the monitor's position in the adapter list in the hidden option.
			Menu.SetOption("Monitor index", GraphicsAdapter.Adapters.IndexOf(Manager.GraphicsDevice.Adapter));
		}

		#endregion

		#region Retro modes

		/// <summary>
		/// The display name of a retro mode given by display name or by <see cref="RetroMode"/> name.
		/// </summary>
		public static string RetroTextFromMode(string mode)
		{
			// Accepts display names, which must match exactly, or RetroMode names, which match
			// ignoring case. For example, "apple2" gives "Apple II". Null and unknown names give
			// "None".
			if (mode == null)
			{
				return NoFilter;
			}
			if (mode == SketchFilter || mode == GraphicsFilter.Sketch.ToStringInvariant())
			{
				return SketchFilter;
			}
			if (retroModes.ContainsKey(mode))
			{
				return mode;
			}
			foreach (var pair in retroModes)
			{
				if (string.Equals(pair.Value.ToStringInvariant(), mode, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Key;
				}
			}
			return NoFilter;
		}

		/// <summary>
		/// Whether a retro mode is unlocked, i.e. offered as a graphics filter.
		/// </summary>
		public static bool HasRetroMode(string mode)
		{
			string text = RetroTextFromMode(mode);
			// True only if the display name is among the filter's current choices, so "None"
			// always counts.
			return filterOption.Options.Any(o => (string)o == text);
		}

		/// <summary>
		/// Offers a retro mode as a graphics filter. Returns whether it was new.
		/// </summary>
		public static bool AddRetroMode(string mode)
		{
			string text = RetroTextFromMode(mode);
			// Unknown modes become "None" and are refused, like modes already offered.
			if (text == NoFilter || HasRetroMode(text))
			{
				return false;
			}
			filterOption.AddOption(text);
			// Saved at once, so the unlock is kept in options.xml.
			Save();
			return true;
		}

		/// <summary>
		/// Switches the graphics filter to a mode given by display name, by <see cref="RetroMode"/> name,
		/// "Sketch" or "None".
		/// </summary>
		public static void SwitchRetroMode(string mode)
		{
			// Any name that does not resolve turns the filter off.
			string text = RetroTextFromMode(mode);
			if (text == SketchFilter)
			{
				Manager.Filter = GraphicsFilter.Sketch;
			}
			else if (retroModes.TryGetValue(text, out RetroMode retro))
			{
				// The retro mode is set before the filter is switched to Retro.
				Manager.RetroMode = retro;
				Manager.Filter = GraphicsFilter.Retro;
			}
			else
			{
				Manager.Filter = GraphicsFilter.None;
			}
			// Raised on every call, even when the filter stays the same.
			OnRetroModeChanged?.Invoke();
		}

		#endregion
	}
}
