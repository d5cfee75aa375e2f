/*
 * Keeps process-wide game state in one static class: fixed tuning constants, option flags and
 * shared objects (settings, player, camera, particles, sound managers, save file) exposed as
 * static properties, plus helpers that find and create per-user data folders, move older files
 * into them, and save or load statistics. Every Get*Path helper starts from GetUserFilesDir, so
 * setting UserFileOverridePath before any of them runs redirects all user data. Some fields are
 * computed when the type is first touched: the machine identifier comes from the Windows registry
 * or a new GUID, and the path-finding range comes from the default settings. Later changes to
 * Settings do not alter these values.
 */
using System;
using System.Collections.Generic;

using Galsavel.Framework;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna.GUI.Widgets;
using System.IO;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.PC;
using SDL2;

using MidBoss.GUI;
using System.Xml.Linq;

using MidBoss.Environments;
using MidBoss.Audio;
using System.IO.Compression;
using MidBoss.Events;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Steam;
using MidBoss.Entities.AI;

using XnaPoint = Microsoft.Xna.Framework.Point;

namespace MidBoss
{	public static class Engine
	{	const string filesRoot = "MidBoss";
		/// <summary><see langword="cards"/></summary>
		const string cardsDirectory = "cards";
		/// <summary><see langword="share_temp"/></summary>
		const string shareDirectory = "share_temp";
		/// <summary><see langword="classic"/></summary>
		const string mbClassicDirectory = "classic";
		
		public const string TotalsStatsFile = "stats_totals.dat";
		public const string BestInGameStatsFile = "stats_bestgame.dat";
		
		public const int LogicRadius = 13;
		public const int ItemRadius = 20;
		/// <summary>
		/// Integer arithmetic, evaluated left to right: 13 * 7 = 91, then 91 / 13 = 7. The result
		/// scales with LogicRadius; for example, a radius of 20 would give 140 / 13 = 10 after
		/// truncation.
		/// </summary>
		public const int SightRange = LogicRadius * 7/13;
		
		/// <summary>
		/// Only the starting value for TurnDelay below. TurnDelay is public and writable, so the
		/// live delay can differ from this constant.
		/// </summary>
		public const double DefaultTurnDelay = 0.1;
		
		/// <summary>
		/// While not technically the Default animation speed, if no animation speed is specified this is what gets used
		/// </summary>
		public const double DefaultMoveDuration = 0.2;
		public const double MinimumMoveDuration = 0.1;
		public const double MaximumMoveDuration = 0.3;
		
		public const int AbilitySlots = 3;
		public const int InventorySize = 27;
		
		public const int PickupDistance = 1;

		public static VersionInfo MinimumSupportedSaveVersion = new VersionInfo(1, 0, 4);
		
		/// <summary>
		/// Static initializers run in textual order, so this field must stay above pathFindRange,
		/// whose initializer reads RoomSize from it.
		/// </summary>
		static GameSettings settings = GameSettings.Default;
		static ColorProfile colors;
		/// <summary>
		/// Computed during type initialization, so the first use of Engine may read or write the
		/// Windows registry. Any failure there yields Guid.Empty rather than an exception.
		/// </summary>
		static Guid uniqueIdentifier = GetIdentifier();

		static bool checkVersion = true;
		static bool showWelcomeMessage = true;
		static bool showOrientationPicker = true;
		static bool showExperiencePrompt = true;
		static bool showKeyBinds = true;

		static bool debug = false;
		
		static SoundManager sfxManager = new SoundManager();
		static SoundManager musicManager = new SoundManager();

		static bool delayOnPass = false;
		static bool pauseNonAggro = true;
		public static TimeSpan TurnDelay = TimeSpan.FromSeconds(DefaultTurnDelay);
		
		static XnaPoint defaultResolution = new XnaPoint(1280, 720);	// by default use 720p resolution

		static bool multiKeyDiagonals = true;
		static bool moveAnimations = true;
		static bool otherAnimations = true;
		public static TimeSpan MoveDuration = TimeSpan.FromSeconds(DefaultMoveDuration);

		/// <summary>
		/// Computed once from the settings present at type initialization; for a RoomSize of 10 the
		/// range is 30. Assigning Settings later does not recompute it; only the PathFindRange
		/// setter changes it.
		/// </summary>
		static int pathFindRange = RoomSize * 3;
		static bool mouseMovement = true;

		static ParticleSortQuality particleSortQuality = ParticleSortQuality.IndividualTexture;
		static int maxParticles = 4096;
		static ParticleSystem particleSystem = null;
		static DamageParticles damageParticles = null;
		static bool showDamageParticles = true;
		static bool showProcDebuffParticles = true;

		static Gamma gamma = null;

		static int tileHeight = 32, tileWidth = 64;

		static Palette palette = null;
		
		static float toolTipOpacity = 0.85f;

		static bool showPotionLabels = true;
		static bool randomizePotionColors = true;
		static bool randomizePotionLabels = true;
		static bool potionDiscovery = true;
		
		static PotionRandomizer potionColors = null;
		static PotionRandomizer potionLabels = null;

		static PotionKnowledge knownPotions = null;

		static bool immortality = false;

		static bool onscreenHealthbars = true;
		static bool onscreenPlayerHealthbar = true;

		public static bool IsMobTool {get; set;}

		static Player player;

		static int seed;	// The seed used to generate the level
		static string textSeed;

		static TimeSpan notificationInOutTime = TimeSpan.FromSeconds(0.5),
			notificationPause = TimeSpan.FromSeconds(2.5);

		static List<string> killedMobs = null;

		static VersionInfo version;

		static bool paid = false;

		static bool musicEnabled = true;

		static bool saveParallel = true;

		static Camera camera;
		public static Renderer Renderer {get; set;}

		public static MusicEngine Music {get; set;}

		static bool debugLoot = false;
		static bool pixelPerfectRotation = false;

		/// <summary>
		/// Null means there is no override. When it has a value, AllowCheats returns it and ignores
		/// settings.AllowCheats.
		/// </summary>
		static bool? allowCheatsGlobal = null;	// Mainly for MBH, but also in the case that theres a invalid option file
		static bool disableAttackCameraTracking = false;

		static float screenShakeScalar = 1f;

		static bool highContrastFont = false;

		public static bool GuaranteedSpawns {get{ return Settings.GuaranteedSpawns;}}
		public static bool UnidentifiedItems {get{ return Settings.UnidentifiedItems;}}
		public static bool CursedItems {get{ return Settings.CursedItems;}}
		public static bool IrremovableCursedItems {get{ return Settings.IrremovableCursedItems;}}

		public static GUIManager GUI {get; set;}
		
		public static bool DebugStatics {get; set;}

		static int guiMargin = 0;

		public static bool HasDyingEntities
		{	get{
				// Checks Player, its Mobile and that mobile's World in turn, so before a game is
				// loaded the result is false rather than an exception. PauseLogic relies on this.
				return Player != null
					&& Player.Mobile != null
					&& Player.Mobile.World != null
					&& Player.Mobile.World.HasDyingEntities();
			}
		}
		public static bool ScreenshotCursor
		{	get {
				return screenshotCursor;
			}
			set {
				screenshotCursor = value;
			}
		}

		static bool screenshotCursor = false;

		static float minimapOpacity = 0.6f;

		static Statistics totalsStats;
		static Statistics bestInGameStats;

		static bool hitstop = true;
		static float globalTimeScalar = 1f;

		public static bool TimeControlsEnabled {get; set;}

		static bool possessIfNotPlayerDamaged = true;

		static bool queasySafeMode = false;

		static bool disableWindowGlow = false;

		public static bool DisableFlashStepSound
		{	get {
				return disableFlashStepSound;
			}
			set {
				disableFlashStepSound = value;
			}
		}

		static bool disableFlashStepSound = false;
		
		static SaveFile saveFile = null;
		static ISteamManager steam = null;
		
		static bool useTBScale2x = true;

		static string userFileOverridePath = null;

		public static bool KeyboardInputPaused {get; set;}
		
		#region Methods

		#region Path/Version stuff

		/// <summary>
		/// Returns the font-change notice only when Version compares equal to the version built
		/// here. For every other version it returns null, which callers must handle.
		/// </summary>
		public static string GetUpdateText()
		{	if(Version == new VersionInfo(1, 3, 0))
			{	return "As part of new changes to the game your font has been changed to the new pixel art font. You can revert to the old font in the options menu. Do you wish to read the rest of the changelog?";
			}

			return null;
		}

		public static string GetUserFilesDir()
		{	var platform = (string) SDL.SDL_GetPlatform();

			if(UserFileOverridePath != null)
			{	return UserFileOverridePath;
			}
			else if(platform.Equals("Windows")) {
				// On Windows the folder is <Documents>\filesRoot.
				return Path.Combine(
 					 Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
 					 Engine.filesRoot
 				);
			}
			else if(platform.Equals("Mac OS X")) {
				string savePath = Environment.GetEnvironmentVariable("HOME");
				if (String.IsNullOrEmpty(savePath)) {
					// With no HOME the current working directory is used as is, without the
					// filesRoot subfolder.
					return ".";
				}
				// Example: HOME=/Users/a gives /Users/a/Library/Application Support/filesRoot.
				savePath += "/Library/Application Support";
				return Path.Combine(savePath, Engine.filesRoot);
			}
			else if(platform.Equals("Linux")) {
				// Follows the XDG base-directory convention. XDG_DATA_HOME is used when set,
				// otherwise $HOME/.local/share, and filesRoot is appended to either; a missing
				// HOME falls back to ".".
				string savePath = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
				if (String.IsNullOrEmpty(savePath)) {
					savePath = Environment.GetEnvironmentVariable("HOME");
					if (String.IsNullOrEmpty(savePath)) {
						return ".";
					}
					savePath += "/.local/share";
				}
				return Path.Combine(savePath, Engine.filesRoot);
			}
			// Any platform name other than the three above ends here, so callers on such a
			// platform get an exception from every path helper.
			throw new Exception("SDL platform unhandled: " + platform);
		}

		/// <summary>
		/// Each path helper checks for and creates its directory on every call.
		/// Directory.CreateDirectory also creates missing parents, so the user files root is
		/// created as a side effect.
		/// </summary>
		public static string GetSharePath()
		{	string path = Path.Combine(GetUserFilesDir(), shareDirectory);
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetMBClassicPath()
		{	string path = Path.Combine(GetUserFilesDir(), mbClassicDirectory);
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		/// <summary>
		/// The options, log, tutorial, stats and events helpers all return the user files root
		/// itself, with no subfolder.
		/// </summary>
		public static string GetOptionsPath()
		{	string path = Engine.GetUserFilesDir();
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetLogPath()
		{	string path = Engine.GetUserFilesDir();
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetTutorialPath()
		{	string path = Engine.GetUserFilesDir();
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetScreenshotPath()
		{	string path = Path.Combine(GetUserFilesDir(), "screenshots");
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetStatsPath()
		{	string path = Engine.GetUserFilesDir();
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetEventsPath()
		{	string path = Engine.GetUserFilesDir();
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		public static string GetSavePath(bool temp)
		{	string path;

			// A temp save goes into the SaveFile.TmpDirectory subfolder; a normal save goes into
			// the user files root.
			if(temp) {
				path = Path.Combine(GetUserFilesDir(), MidBoss.Environments.SaveFile.TmpDirectory);
			}
			else {
				path =  GetUserFilesDir();
			}
			
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}

			return path;
		}

		public static string GetCardsPath()
		{	string path = Path.Combine(GetUserFilesDir(), cardsDirectory);
			if(!Directory.Exists(path))
			{	Directory.CreateDirectory(path);
			}
			return path;
		}

		/// <summary>
		/// Moves files that older layouts kept in the working directory into the per-user
		/// directory, on Windows only. It runs only when options.xml exists locally and the working
		/// directory is not itself the user directory, and only if the destination options file
		/// does not mark the migration as done. Each file or folder is handled on its own, so one
		/// failure does not stop the rest.
		/// </summary>
		public static void MigrateUserFiles()
		{	var platform = (string) SDL.SDL_GetPlatform();
			bool debug = false;

			if(platform.Equals("Windows")) {
				// Comparing full paths prevents the move when the working directory and the user
				// directory are the same place, which would make File.Move target its own source.
				if(File.Exists("options.xml") && Path.GetFullPath("options.xml") != Path.GetFullPath(Path.Combine(GetOptionsPath(), "options.xml"))) {
					bool migrated = false;
					try {
						XElement setting;
						// Any error reading the destination options, such as a missing file, is
						// swallowed and treated as "not migrated yet".
						if(OptionsMenu.GetSettingFromXml(Path.Combine(GetOptionsPath(), "options.xml"), "Migrated files", out setting)) {
							migrated = setting.ToBool(false);
						}
					} catch {
					}

					if(!migrated) {
						// options.xml is in this list, so once it has been moved the outer
						// File.Exists check fails on later runs and migration is not attempted
						// again.
						List<string> files = new List<string> {
							"crash.log",
							"crash_unhandled.log",
							"interface.xml",
							"loot.debug.log",
							"options.xml",
							"run.log",
							"save.zip",
							BestInGameStatsFile,
							TotalsStatsFile,
							"tutorial.xml",
						};
						List<string> directories = new List<string> {
							"save_temp",
							"screenshots"
						};

						if(debug) Log.WriteLine("Migrating files to new user path");
						foreach(string file in files) {
							if(File.Exists(file)) {
								var actualfile = Path.Combine(GetUserFilesDir(), file);
								if(debug) Log.WriteLine("Attempting to move file " + file + " to " + actualfile + ".");
								var succeeded = false;
								try {
									// File.Move throws if the destination already exists. The
									// exception is caught, so the local file stays in place and
									// the loop moves on to the next file.
									File.Move(file, actualfile);
									succeeded = true;
								} catch(Exception e) {
									if(debug) Log.WriteLine("Failed! " + e.Message);
								}
								if(succeeded) {
									if(debug) Log.WriteLine("Succeeded");
								}
							}
						}

						foreach(string directory in directories) {
							if(Directory.Exists(directory)) {
								var actualdirectory = Path.Combine(GetUserFilesDir(), directory);
								if(debug) Log.WriteLine("Attempting to move directory " + directory + " to " + actualdirectory + ".");
								var succeeded = false;
								try {
									// The source directory is deleted only after CopyFolder
									// returns. A failed copy therefore keeps the original, though
									// a partial copy may already exist at the destination.
									CopyFolder(directory, actualdirectory);
									succeeded = true;
									Directory.Delete(directory, true);
								} catch(Exception e) {
									if(debug) Log.WriteLine("Failed! " + e.Message);
								}
								if(succeeded) {
									if(debug) Log.WriteLine("Succeeded");
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursive copy: files at this level first, then each subfolder through a recursive call.
		/// File.Copy is called without overwrite, so a file already present at the destination
		/// throws and stops the rest of the copy.
		/// </summary>
		public static void CopyFolder(string sourceFolder, string destFolder) {
			if(!Directory.Exists(destFolder)) {
				Directory.CreateDirectory(destFolder);
			}

			string[] files = Directory.GetFiles(sourceFolder);
			foreach(string file in files)
			{	string name = Path.GetFileName(file);
				string dest = Path.Combine(destFolder, name);
				File.Copy(file, dest);
			}

			string[] folders = Directory.GetDirectories(sourceFolder);
			foreach(string folder in folders)
			{	string name = Path.GetFileName(folder);
				string dest = Path.Combine(destFolder, name);
				CopyFolder(folder, dest);
			}
		}
		
		// Falls back to a local temp path if the system temp file can't be created
		static bool useLocalTempPath = false;
		/// <summary>
		/// The first IOException from Path.GetTempFileName switches every later call to altTempPath
		/// for the rest of the process. The retry cannot recurse again, because the local branch
		/// builds a name ("tmp" plus 32 hex digits of a new GUID) without touching the file system.
		/// </summary>
		public static string GetTempFileName(string altTempPath) {
			try {
				if(useLocalTempPath) {
					return Path.Combine(altTempPath, "tmp" + System.Guid.NewGuid().ToStringInvariant().Replace("-", ""));
				}
				else {
					return Path.GetTempFileName();
				}
			} catch(IOException) {
				useLocalTempPath = true;
				return GetTempFileName(altTempPath);
			}
		}
		
		/// <summary>
		/// On Windows the identifier is read from the current user's registry. When no usable text
		/// is found, or it does not parse as a GUID, a new one is created and stored.
		/// </summary>
		static Guid GetIdentifier()
		{	try{
				Guid guid;
				string guidText = String.Empty;
				if(Environment.OSVersion.Platform == PlatformID.Win32NT) {
					guidText = (string) Microsoft.Win32.Registry.GetValue(
						"HKEY_CURRENT_USER\\SOFTWARE\\Pelteno Games\\MidBoss", "GUID", null
					);
				}
				
				// On other platforms guidText stays empty, so a fresh GUID is generated on each
				// launch.
				if(guidText.IsNullOrEmpty()) {
					guid = CreateIdentifier();
				}
				else if(!Guid.TryParse(guidText, out guid)) {
					guid = CreateIdentifier();
				}
				return guid;
			}catch{
				return Guid.Empty;
			}
		}

		static Guid CreateIdentifier()
		{	try{
				Guid uid = Guid.NewGuid();
				if(Environment.OSVersion.Platform == PlatformID.Win32NT) {
					// Writing the value back lets the next launch on Windows read the same
					// identifier through GetIdentifier.
					Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Pelteno Games\\MidBoss", "GUID", uid.ToStringInvariant());
				}
				return uid;
			}catch{
				return Guid.Empty;
			}
		}
		#endregion

		/// <summary>
		/// PngScreenshots has no setter, so this is the only way to change it. The value is also
		/// pushed to the current and the pending mode, so the change takes effect without
		/// rebuilding either one.
		/// </summary>
		public static void SetPngScreenshots(bool value, Manager manager)
		{	pngScreenshots = value;
			if(manager.Mode != null) {
				manager.Mode.PngScreenshots = value;
			}
			if(manager.NextMode != null) {
				manager.NextMode.PngScreenshots = value;
			}
		}

		/// <summary>
		/// A null player or mobile gets the settings multiplier. A level-1 mobile with zero
		/// experience gets 1 instead; for example, with an ExpMultiplier of 3 a brand-new character
		/// earns at the normal rate until it gains its first experience.
		/// </summary>
		public static double GetExpMultiplier(Player player)
		{	if(player == null || player.Mobile == null) {
				return ExpMultiplier;
			}
			// We don't want them to immediately gain levels, because that wouldn't be interesting at all
			if(
					(int) player.Mobile.Level == 1
					&& Player.Experience == 0
				) {
				return 1;
			}
			return ExpMultiplier;
		}

		public static void SaveStats(bool forceSynchronous)
		{	// Save stats and achievements
			// Don't save stats twice to the same file at the same time, it causes an error

			bool shouldBeParallel = ((forceSynchronous == false) && (Engine.SaveParallel));

			// Each file has its own try block, so a failure saving the totals still lets the
			// best-game stats be written. Errors are logged, not rethrown.
			try{
				Statistics.Save(
					totalsStats,
					System.IO.Path.Combine(GetStatsPath(), TotalsStatsFile),
					shouldBeParallel
				);
			} catch (System.Exception e) {
				Log.WriteLine(LogType.Normal, "Error trying to save total stats: " + e.Message);
				Log.WriteException(LogType.Normal, e);
			}
			try{
				Statistics.Save(
					bestInGameStats,
					System.IO.Path.Combine(GetStatsPath(), BestInGameStatsFile),
					shouldBeParallel
				);
			} catch (System.Exception e) {
				Log.WriteLine(LogType.Normal, "Error trying to save best stats: " + e.Message);
				Log.WriteException(LogType.Normal, e );
			}
		}

		public static void LoadStats()
		{	totalsStats = Statistics.Load(System.IO.Path.Combine(GetStatsPath(), TotalsStatsFile), false);
			bestInGameStats = Statistics.Load(System.IO.Path.Combine(GetStatsPath(), BestInGameStatsFile), false);
		}
		
		#endregion
		
		#region Properties

		public static GameSettings Settings
		{	get{
					return settings;
				}
		set{
					settings = value;
				}
		}
		/// <summary>
		/// Rarity, LevelSize, RoomSize and ExpMultiplier read the current settings object on every
		/// access, so assigning Settings changes them at once.
		/// </summary>
		public static Rarity Rarity
		{	get{ return settings.Rarity;}
		}
		public static int LevelSize		// The radius of levels, not counting the center floor
		{	get{
					return settings.LevelSize;
				}
		}

		public static int RoomSize
		{	get{
					return settings.RoomSize;
				}
		}

		public static bool AllowCheats
		{	get{
				// A non-null global override wins over the per-game setting. For example, a global
				// false disables cheats even when settings.AllowCheats is true.
				return allowCheatsGlobal ?? settings.AllowCheats;
			}
		}
		
		// The EXP multiplier (dynamically applied during the EXP phase of performance)
		public static double ExpMultiplier
		{	get{ return settings.ExpMultiplier;}
		}

		/// <summary>
		/// The current machine's identifier
		/// </summary>
		/// <value>The unique identifier.</value>
		public static Guid UniqueIdentifier
		{	get{
					return uniqueIdentifier;
				}
		}

		public static bool CheckVersion
		{	get{
					return checkVersion;
				}
		set{
					checkVersion = value;
				}
		}
		

		public static bool ShowKeyBinds
		{	get{
					return showKeyBinds;
				}
		set{
					showKeyBinds = value;
				}
		}

		public static bool Debug
		{	get{ return debug;}
			set{
					debug = value;
				}
		}
		
		public static bool DelayOnPass
		{	get {
				return delayOnPass;
			}
			set {
				delayOnPass = value;
			}
		}

		public static bool PauseNonAggro
		{	get {
				return pauseNonAggro;
			}
			set {
				pauseNonAggro = value;
			}
		}

		public static SoundManager SfxManager
		{	get{ return sfxManager;}}

		public static SoundManager MusicManager
		{	get{ return musicManager;}}

		public static bool ShowWelcomeMessage
		{	get {return showWelcomeMessage;}
		set {showWelcomeMessage = value;}
		}

		public static bool ShowOrientationPicker
		{	get{ return showOrientationPicker;}
			set{ showOrientationPicker = value;}
		}

		public static bool ShowExperiencePrompt
		{	get{ return showExperiencePrompt;}
			set{ showExperiencePrompt = value;}
		}

		public static XnaPoint DefaultResolution
		{	get{ return defaultResolution;}
		}

		public static ColorProfile Colors
		{	get{ return colors;}
		set{ colors = value;}
		}

		public static bool MultiKeyDiagonals
		{	get{ return multiKeyDiagonals;}
		set{ multiKeyDiagonals = value;}
		}

		public static TimeSpan MultiKeyTimeout
		{	get{ return TimeSpan.FromMilliseconds(50);}	// If keys are pressed within this time of each other, that is a multi-key
		}

		public static bool MoveAnimations
		{	get{ return moveAnimations;}
		set{ moveAnimations = value;}
		}

		public static bool OtherAnimations
		{	get{ return otherAnimations;}
		set{ otherAnimations = value;}
		}
		
		public static int PathFindRange
		{	get{ return pathFindRange;}
		set{ pathFindRange = value;}
		}

		public static bool MouseMovement
		{	get{ return mouseMovement;}
		set{ mouseMovement = value;}
		}

		public static bool HighContrastFont
		{	get{ return highContrastFont;}
		set{ highContrastFont = value;}
		}
		
		public static ParticleSortQuality ParticleSortQuality
		{	get{ return particleSortQuality;}
		set{ particleSortQuality = value;}
		}

		public static int MaxParticles
		{	get{ return maxParticles;}
		// Set ParticleSystem before this property, because the new value is stored in the field
		// and then forwarded straight to the live particle system.
		set{ maxParticles = value;
			 particleSystem.MaxParticles = value;
		}
		}

		public static ParticleSystem ParticleSystem
		{	get { return particleSystem;}
		set { particleSystem = value;}
		}

		public static DamageParticles DamageParticles
		{	get { return damageParticles;}
		set { damageParticles = value;}
		}

		public static bool ShowDamageParticles
		{	get { return showDamageParticles && ((DamageParticles) != null);}
			set { showDamageParticles = value;}
		}

		public static bool ShowProcDebuffParticles
		{	get { return showProcDebuffParticles && (DamageParticles != null);}
			set { showProcDebuffParticles = value;}
		}
		
		public static Gamma Gamma
		{	get{ return gamma;}
		set{ gamma = value;}
		}

		public static int TileWidth
		{	get{ return Engine.tileWidth;}
		set{ tileWidth = value;}
		}

		public static int TileHeight
		{	get{ return Engine.tileHeight;}
		set{ tileHeight = value;}
		}

		public static Palette Palette
		{	get{ return palette;}
		set{ palette = value;}
		}

		public static float ToolTipOpacity
		{	get{ return toolTipOpacity;}
			set{ toolTipOpacity = value;}
		}

		public static bool ShowPotionLabels
		{	get{ return showPotionLabels;}
		set{ showPotionLabels = value;}
		}

		public static bool RandomizePotionColors
		{	get{ return randomizePotionColors;}
		set{ randomizePotionColors = value;}
		}

		public static bool RandomizePotionLabels
		{	get{ return randomizePotionLabels;}
		set{ randomizePotionLabels = value;}
		}

		public static bool PotionDiscovery
		{	get{ return potionDiscovery;}
		set{ potionDiscovery = value;}
		}

		public static PotionRandomizer PotionColors
		{	get{ return potionColors;}
		set{ potionColors = value;}
		}

		public static PotionRandomizer PotionLabels
		{	get{ return potionLabels;}
		set{ potionLabels = value;}
		}
		
		public static PotionKnowledge KnownPotions
		{	get{ return knownPotions;}
		set{ knownPotions = value;}
		}

		public static bool Immortality
		{	get{ return immortality;}
		set{ immortality = value;}
		}

		public static bool OnscreenHealthbars
		{	get{ return onscreenHealthbars;}
		set{ onscreenHealthbars = value;}
		}
		public static bool OnscreenPlayerHealthbar
		{	get{ return onscreenHealthbars && onscreenPlayerHealthbar;}
		set{ onscreenPlayerHealthbar = value;}
		}

		public static Player Player
		{	get{ return player;}
		set{ player = value;}
		}
		
		public static int Seed
		{	get{ return seed;}
		set{ seed = value;}
		}

		public static string TextSeed
		{	get{ return textSeed;}
		set{ textSeed = value;}
		}

		// How long notifications should take to fade in and then out
		public static TimeSpan NotificationInOutTime
		{	get{ return notificationInOutTime;}
		set{ notificationInOutTime = value;}
		}

		// How long notifications should pause after fading in, before fading out
		public static TimeSpan NotificationPause
		{	get{ return notificationPause;}
		set{ notificationPause = value;}
		}

		/// <summary>
		/// The mobs the player has killed this run
		/// </summary>
		/// <value>The killed mobs.</value>
		public static List<string> KilledMobs
		{	get{ return killedMobs;}
		set{ killedMobs = value;}
		}

		/// <summary>
		/// The version of the game generating the level
		/// </summary>
		public static VersionInfo Version
		{	get {
				return version;
			}
			set {
				version = value;
			}
		}

		/// <summary>
		/// The version of the generator used to create the current level(s)
		/// </summary>
		public static VersionInfo GeneratorVersion {
			get {
				return generatorVersion;
			}
			set
			{	generatorVersion = value;
			}
		}
		static VersionInfo generatorVersion;

		/// <summary>
		/// Has no setter, unlike GeneratorVersion, which records the generator used for the loaded
		/// levels.
		/// </summary>
		public static VersionInfo LatestGeneratorVersion
		{	get{
					return _latestGeneratorVersion;
				}
		}
		static readonly VersionInfo _latestGeneratorVersion = new VersionInfo(1, 1, 0);

		public static bool Paid
		{	get{ return paid;}
		set{ paid = value;}
		}

		public static bool MusicEnabled
		{	get{ return musicEnabled;}
		set{ musicEnabled = value;}
		}

		public static Camera Camera
		{	get{ return camera;}
		set{ camera = value;}
		}

		public static bool DebugLoot
		{	get{ return debugLoot;}
		set{ debugLoot = value;}
		}

		public static bool PixelPerfectRotation
		{	get{ return pixelPerfectRotation;}
		set{ pixelPerfectRotation = value;}
		}

		public static bool PauseLogic
		{	get
			{	if(ActiveActions.HasActiveAction) return true;

				return HasDyingEntities;
			}
		}
		
		public static bool SaveParallel
		{	get {return saveParallel;}
			set {saveParallel = value;}
		}
		
		public static bool? AllowCheatsGlobal
		{	get{
					return allowCheatsGlobal;
				}
		set{
					allowCheatsGlobal = value;
				}
		}
		
		public static bool DisableAttackCameraTracking
		{	get {
				return disableAttackCameraTracking;
			}
			set {
				disableAttackCameraTracking = value;
			}
		}

		public static float ScreenShakeScalar
		{	get {
				return screenShakeScalar;
			}
			set {
				screenShakeScalar = value;
			}
		}

		public static int GuiMargin
		{	get {
				return guiMargin;
			}
			set {
				guiMargin = value;
			}
		}

		public static float MinimapOpacity
		{	get {
				return minimapOpacity;
			}
			set {
				minimapOpacity = value;
			}
		}

		public static Statistics TotalsStats
		{	get {
				return totalsStats;
			}
			set {
				totalsStats = value;
			}
		}

		public static Statistics BestInGameStats
		{	get {
				return bestInGameStats;
			}
			set {
				bestInGameStats = value;
			}
		}

		public static bool Hitstop
		{	get {
				return hitstop;
			}
			set {
				hitstop = value;
			}
		}

		public static float GlobalTimeScalar
		{	get {
				return globalTimeScalar;
			}
			set {
				globalTimeScalar = value;
			}
		}

		public static bool PossessIfNotPlayerDamaged
		{	get {
				return possessIfNotPlayerDamaged;
			}
			set {
				possessIfNotPlayerDamaged = value;
			}
		}

		public static bool QueasySafeMode
		{	get {
				return queasySafeMode;
			}
			set {
				queasySafeMode = value;
			}
		}

		public static bool DisableWindowGlow
		{	get {
				return disableWindowGlow;
			}
			set {
				disableWindowGlow = value;
			}
		}
		
		static bool pngScreenshots = false;
		
		/// <summary>
		/// Read-only here; SetPngScreenshots is the writer and also updates the manager's modes.
		/// </summary>
		public static bool PngScreenshots
		{	get {
				return pngScreenshots;
			}
		}

		public static SaveFile SaveFile
		{	get {return saveFile;}
			set {saveFile = value;}
		}

		public static ISteamManager Steam
		{	get {
				return steam;
			}
			set {
				steam = value;
			}
		}

		public static bool UseTBScale2x
		{	get {
				return useTBScale2x;
			}
			set {
				useTBScale2x = value;
			}
		}
		
		/// <summary>
		/// The override user file path that replaces common user data solutions entirely if non-null
		/// </summary>
		public static string UserFileOverridePath
		{	get {
				return userFileOverridePath;
			}
			set {
				userFileOverridePath = value;
			}
		}

		public static bool DisableBarToolTips
		{	get {
				return disableBarToolTips;
			}
			set {
				disableBarToolTips = value;
			}
		}
		
		static bool disableBarToolTips = false;

		public static bool NoSave
		{	get {
				return noSave;
			}
			set {
				noSave = value;
			}
		}
		
		static bool noSave = false;

		public static bool NoStats
		{	get {
				return noStats;
			}
			set {
				noStats = value;
			}
		}

		static bool noStats = false;
		
		public static bool ShowMouseTile
		{	get {
				return showMouseTile;
			}
			set {
				showMouseTile = value;
			}
		}

		static bool showMouseTile = true;

		public static bool ShowMasterPrompt
		{	get {
				return showMasterPrompt;
			}
			set {
				showMasterPrompt = value;
			}
		}

		static bool showMasterPrompt = true;

		public static bool NoVsync
		{	get{
					return noVsync;
				}
		set{
					noVsync = value;
				}
		}

		static bool noVsync = false;
		
		public static bool LowLatencyGC
		{	get {
				return lowLatencyGC;
			}
			set {
				lowLatencyGC = value;
			}
		}
		
		static bool lowLatencyGC = false;

		public static bool NoOptionsFileFound
		{	get {
				return noOptionsFileFound;
			}
			set {
				noOptionsFileFound = value;
			}
		}
		
		static bool noOptionsFileFound = false;

		public static MidBoss.GUI.TutorialMessages.ExperienceLevel Experience
		{	get {
				return experience;
			}
			set {
				experience = value;
			}
		}

		/// <summary>
		/// Defaults to Intermediate until options or the experience prompt set another level.
		/// </summary>
		static MidBoss.GUI.TutorialMessages.ExperienceLevel experience = MidBoss.GUI.TutorialMessages.ExperienceLevel.Intermediate;

		public static bool ShowControlOverlay
		{	get {
				return showControlOverlay;
			}
			set {
				// Assigning the same value does nothing. Turning the overlay on also clears
				// ControlsOverlay.ForceHidden; turning it off leaves that flag as it was.
				if(showControlOverlay == value) {
					return;
				}
				showControlOverlay = value;
				if(showControlOverlay) {
					ControlsOverlay.ForceHidden = false;
				}
			}
		}

		static bool showControlOverlay = true;

		public static double AttackAnimSpeed
		{	get {
				return attackAnimSpeed;
			}
			set {
				attackAnimSpeed = value;
			}
		}

		static double attackAnimSpeed = 1;

		public static bool CompareItemShortcutItems
		{	get {
				return compareItemShortcutItems;
			}
			set {
				compareItemShortcutItems = value;
			}
		}

		static bool compareItemShortcutItems = false;
		
		/// <summary>
		/// The player's NG+ boost, defined in GameSettings, but overrideable by the cheats menu. Should only be used in fetching the display value
		/// </summary>
		/// <value>The NG+ boost.</value>
		public static int NGPlusBoost {get; set;}
		
		public static bool InstantMoves {get; set;}

		public static bool PrioritizeMobilesKbTargeting
		{	get {
				return prioritizeMobilesKbTargeting;
			}
			set {
				prioritizeMobilesKbTargeting = value;
			}
		}

		static bool prioritizeMobilesKbTargeting = true;

		public static IEnumerable<ItemMastery> PlayerActiveMasteryOverride {get; set;}

		public static bool MBCFontFixed
		{	get; set;
		}

		public static bool PixelFont
		{	get {
				return pixelFont;
			}
			set {
				pixelFont = value;
			}
		}
		
		static bool pixelFont = true;
		
		#endregion
	}
}
