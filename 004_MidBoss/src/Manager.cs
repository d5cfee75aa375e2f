using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidBoss.Audio;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using MidBoss.Graphics;
using DeathCard = MidBoss.Graphics.DeathCard;
using MidBoss.Steam;

using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.Particles;

using SDL2;

namespace MidBoss {
    /// <summary>
    /// Provides instance-level control for the game.
    /// </summary>
    public class Manager : GameManager {

        /// <summary>
        /// Whether to show the FPS counter.
        /// </summary>
        private bool showFps;

        /// <summary>
        /// Created in Initialize and null before that.
        /// </summary>
        private FPS fps;

        private GraphicsFilter filter;
        private bool scaled;
        private RenderTarget2D baseTarget, filterTarget, gammaTarget;
        private TBScale2x scale2x;

        private Retro retro;
        private Sketch sketch;
        private MusicEngine musicEngine;
        private VersionChecker version;

        /// <summary>
        /// initialized is set at the end of Initialize and guards Resized. monitorSet makes the
        /// adapter choice happen only once.
        /// </summary>
        private bool initialized, monitorSet;

        // New rendering options
        private bool smoothShadows = true;

        private ScreenshotNotifier screenshotNotifier;
        private bool exiting;

        // Pointers
        private SourceTexture
            cursorDefault,
            cursorSalvage,
            cursorFavorite,
            cursorIdentify,
            cursorBless,
            cursorMoveA,
            cursorMoveB,
            cursorFastTravelA,
            cursorFastTravelB;
        private MousePointer curPointer;

        // We hook into the SDL_EventFilter delegate to receive system events.
        // Ultimately this is for allowing SDL2 to drag and drop Death Cards into the game.
        private SDL.SDL_EventFilter sdlEventDelegate;
        private IntPtr sdlEvtPointer;
        // Currently dropped file.
        private string dragDropFile;
        // We should really be super paranoid about mutex'ing this.
        // I have an underlying concern that SDL2 might trigger things on different
        // threads and that may cause egregious thread safety bugs.
        private readonly object dragDropFileLock = new object();

        // Gat list of cards that are queued for spawn.
        private Queue<SourceTexture> queuedCards = new Queue<SourceTexture>();

        private SDL.SDL_Event sdlEvent = new SDL.SDL_Event();

        public Manager()
            : base(
                800,
                480,
                !Engine.NoVsync,
                true,
                false,
                FullscreenMode.Borderless,
                Keys.F12
            )
        {
            // Read from version.txt in the executable's directory; the version checker compares
            // against this value.
            Engine.Version = VersionInfo.FromFile(PathHelper.GetExecutableDirectory() + "version.txt");
        }

        #region XNA/GameManager schtuff

        ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {

            // Set up graphics
            graphics.PreparingDeviceSettings +=
                new EventHandler<PreparingDeviceSettingsEventArgs>(
                    graphics_PreparingDeviceSettings
                );

            base.Initialize();

            OnAdapterChanged += new Action<GameManager>(Manager_OnAdapterChanged);

            Log.WriteLine("Initializing Manager");

            // Don't use a translation operation for the left mouse button
            ReservedKeys.Add(new ButtonOrKey(MouseButton.Left));
            // Right-click is reserved as well as left-click.
            ReservedKeys.Add(new ButtonOrKey(MouseButton.Right));

            Log.WriteLine("Setting content manager");

            Resources.SetContentManager(Content);

            Log.WriteLine("Determining whether to use high contrast font");

            // A missing or unreadable options file leaves the default font flags in place. Both
            // flags must be read before InitializeGUI, because the font choice depends on them.
            try {

                XElement elem;

                // If "High contrast font" is set, store it
                if (OptionsMenu.GetSettingFromXml(
                    Path.Combine(Engine.GetOptionsPath(), "options.xml"),
                    "High contrast font",
                    out elem
                ))
                    Engine.HighContrastFont = elem.ToBool();
            } catch { }

            Log.WriteLine("Determining whether to use pixel font");

            // The setting is stored inverted: "Use old font" set to true turns PixelFont off.
            try {

                XElement elem;

                // If "Use old font" is set, store it
                if (OptionsMenu.GetSettingFromXml(
                    Path.Combine(Engine.GetOptionsPath(), "options.xml"),
                    "Use old font",
                    out elem
                ))
                    Engine.PixelFont = !elem.ToBool();
            } catch { }

            // Initialize GUI
            Log.WriteLine("Initializing GUI");

            if(Engine.PixelFont)
                InitializeGUI(
                    Resources.LoadFont(
                        "Bitstream Vera Sans",
                        Engine.HighContrastFont ? "pixelvera high contrast" : "pixelvera",
                        Content.LoadTexture("fonts/specialglyphs").Texture,
                        SpecialGlyphs.PixelGlyphs,
                        true
                    )
                );
            else
                InitializeGUI(
                    Resources.LoadFont(
                        "Bitstream Vera Sans",
                        Engine.HighContrastFont ? "Bitstream High Contrast" : "Bitstream Vera Sans",
                        Content.LoadTexture("fonts/specialglyphs").Texture,
                        SpecialGlyphs.Glyphs
                    )
                );

            GUI.MaxToolTipWidth = 350;

            Log.WriteLine("Creating FPS counter");

            // Add fps counter
			fps = new FPS(
				this,
				false,
				false,
				TimeSpan.FromSeconds(1),
				Content.Load<SpriteFont>("FPSfont")
			);
            Components.Add(fps);
            // fps is created only here, so the ShowFps setter throws a NullReferenceException if
            // used before Initialize. A flag stored earlier is applied at this point.
            fps.Enabled = showFps;
            // Frame times for the garbage collection notes the main game writes each frame
            GCMonitor.Init();

            Log.WriteLine("Setting up filters");

            // Set up filters
            retro = new Retro(Content);
            Log.WriteLine("Created retro filter");
            sketch = new Sketch(Content);
            Log.WriteLine("Created sketch filter");

            Log.WriteLine("Creating gamma correction effect");

            Engine.Gamma = new Gamma(Content);

            Log.WriteLine("Initializing palette");

            Engine.Palette = new Palette(
                Content.LoadTexture("textures\\palette").Texture,
                12, 3, 7, 4
            );

            Log.WriteLine("Firing up plasma engines");

            Plasma.Initialize(Content);

            // Initialize color profile
            Log.WriteLine("Initializing color profile");

            Engine.Colors = new ColorProfile();

            // Load particle system
            Log.WriteLine("Creating particle system");

            Engine.ParticleSystem = new ParticleSystem(
                GraphicsDevice,
                Engine.MaxParticles
            );

            Log.WriteLine("Loading statistics");

            Engine.LoadStats();

            Log.WriteLine("Creating options menu");

            // Create options menu
            Options.CreateMenu(
                GUI, Content,
                this, new KeybindHandler(KeybindRequested),
                desktopResolution,
                Engine.TotalsStats.UnlockedRetroModes
            );

            Engine.GUI = GUI;

            Log.WriteLine("Reflecting entities");

            Spawner.ReflectEntities();

            Log.WriteLine("Checking version");

            // Set to true unconditionally, independent of the version check below.
            Engine.Paid = true;

            // If versions should be checked, do so
            if (Engine.CheckVersion) {
                Log.WriteLine("Checking for updates");

                version = new VersionChecker(
                    Engine.Version,
                    "http://updates.example/latestversion.txt"
                );

                version.OnCompare +=
                    new VersionCompareHandler(version_OnCompare);

                version.CompareVersions();
            } else {
                Log.WriteLine(
                    "Skipped checking for updates (noupdate command line argument)"
                );
            }


            Log.WriteLine("Setting up tutorial system");

            Tutorial.GUI = GUI;
            Tutorial.AddMessages();

            Log.WriteLine("Initializing card renderer");
            DeathCard.Card.Init(Content);

            Log.WriteLine("Creating screenshot notification instance");
            screenshotNotifier = new ScreenshotNotifier(Content.Load<SpriteFont>("screenshotfont"));

            Log.WriteLine("Creating drag & drop events");

            // Last argument is whether or not we WANT this (1 = yes I want this enabled)
            SDL.SDL_EventState(SDL.SDL_EventType.SDL_DROPFILE, 1);

            // Allocate memory for the pointer and copy our data to it.
            // We can free it after we've finished with our callback.
            sdlEvtPointer = Marshal.AllocHGlobal(Marshal.SizeOf(sdlEvent));
            Marshal.StructureToPtr(sdlEvent, sdlEvtPointer, false);

            // The delegate is kept in a field because SDL holds only a native function pointer to
            // it. If it were a local, the garbage collector could reclaim the delegate while SDL
            // still calls it.
            sdlEventDelegate = new SDL.SDL_EventFilter(SDLEvent);

            SDL.SDL_AddEventWatch(sdlEventDelegate, sdlEvtPointer);

            Log.WriteLine("Querying Steam inventory");
            MidBossSteam.UpdateItems(Engine.Steam);

            Log.WriteLine("Initializing cursors");
            // If one cursor fails to load, the ones after it stay null as well. The error is
            // logged, startup continues, and a null texture makes DrawPointer skip drawing.
            try
            {
                cursorDefault = this.Content.LoadTexture(Path.Combine("cursors", "cursor_default"));
                cursorSalvage = this.Content.LoadTexture(Path.Combine("cursors", "cursor_salvage"));
                cursorFavorite = this.Content.LoadTexture(Path.Combine("cursors", "cursor_favorite"));
                cursorIdentify = this.Content.LoadTexture(Path.Combine("cursors", "cursor_id"));
                cursorBless = this.Content.LoadTexture(Path.Combine("cursors", "cursor_bless"));
                cursorMoveA = this.Content.LoadTexture(Path.Combine("cursors", "cursor_move_a"));
                cursorMoveB = this.Content.LoadTexture(Path.Combine("cursors", "cursor_move_b"));
                cursorFastTravelA = this.Content.LoadTexture(Path.Combine("cursors", "cursor_fasttravel_a"));
                cursorFastTravelB = this.Content.LoadTexture(Path.Combine("cursors", "cursor_fasttravel_b"));
            }
            catch (Exception ex)
            {
                Log.WriteException(LogType.Error, ex, true);
            }
            SetPointer(MousePointer.Default);

            initialized = true;
            Log.WriteLine("Manager initialization complete");
        }

        /// <summary>
        /// Registered with SDL_AddEventWatch, so this runs inside SDL's event dispatch, possibly
        /// off the game thread. It only records the dropped path under the lock; all card work
        /// happens later in Update on the game thread. SDL ignores the return value of a watch, so
        /// returning 0 has no effect.
        /// </summary>
        private int SDLEvent(IntPtr userdata, IntPtr evtPtr)
        {
            var evt = (SDL.SDL_Event)Marshal.PtrToStructure(evtPtr, typeof(SDL.SDL_Event));
            if (
                evt.type == SDL.SDL_EventType.SDL_DROPFILE
                || evt.type == SDL.SDL_EventType.SDL_DROPTEXT
            )
            {
                lock (dragDropFileLock)
                {
                    // Only the latest drop is kept. If two files are dropped before the next
                    // Update, the first path is overwritten and never examined. Text drops are
                    // stored the same way as file drops.
                    dragDropFile = Marshal.PtrToStringAnsi(evt.drop.file);
                }
            }
            return 0;
        }

        public void SetPointer(MousePointer pointer)
        {
            SourceTexture texture;
            Point? hotSpot;
            GetPointerTextureHotSpot(pointer, out texture, out hotSpot);

            // The name is used only in the error log. A failed cursor change is logged rather than
            // thrown, and curPointer is updated either way.
            SafeSetHardwareCursor(pointer.ToStringInvariant(), texture, hotSpot);
            curPointer = pointer;
        }
        private void GetPointerTextureHotSpot(
            MousePointer pointer,
            out SourceTexture texture,
            out Point? hotSpot
        )
        {
            // Set reasonable defaults
            texture = null;
            hotSpot = null;

            // Unknown pointer values leave both texture and hot spot null, so DrawPointer draws
            // nothing.
            switch (pointer) {
                default:
                    return;

                case MousePointer.Default:
                    texture = cursorDefault;
                    break;

                case MousePointer.Salvage:
                    texture = cursorSalvage;
                    break;

                case MousePointer.Favorite:
                    texture = cursorFavorite;
                    break;

                case MousePointer.Identify:
                    texture = cursorIdentify;
                    hotSpot = new Point(4, 3);
                    break;

                case MousePointer.Bless:
                    texture = cursorBless;
                    break;

                case MousePointer.MoveA:
                    texture = cursorMoveA;
                    break;

                case MousePointer.MoveB:
                    texture = cursorMoveB;
                    break;

                case MousePointer.FastTravelA:
                    texture = cursorFastTravelA;
                    break;

                case MousePointer.FastTravelB:
                    texture = cursorFastTravelB;
                    break;
            }
        }

        /// <summary>
        /// Draws the pointer in software so it can appear in screenshots. It calls Begin and End
        /// itself, so it must not be called while this batch has already begun.
        /// </summary>
        public void DrawPointer(SpriteBatch batch)
        {
            // Only draw when the cursor should appear in screenshots.
            if (!Engine.ScreenshotCursor)
            {
                return;
            }

            SourceTexture texture;
            Point? hotSpot;
            GetPointerTextureHotSpot(curPointer, out texture, out hotSpot);

            if (texture == null)
            {
                return;
            }

            if (!hotSpot.HasValue)
            {
                hotSpot = new Point(0, 0);
            }

            MouseState mouseState = Mouse.GetState();
            batch.Begin();

            // Subtracting the hot spot puts the pointer's active point under the mouse. Identify
            // uses (4, 3); all other pointers use (0, 0).
            batch.Draw(texture, new Vector2(
                mouseState.X - hotSpot.Value.X,
                mouseState.Y - hotSpot.Value.Y),
                Color.White
            );

            batch.End();
        }

        private void SafeSetHardwareCursor(string name, SourceTexture texture, Point? hotSpot)
        {
            try
            {
                SetHardwareCursor(texture, hotSpot);
            }
            catch (Exception ex)
            {
                Log.WriteLine(LogType.Error, "Error occurred when setting hardware cursor " + name + ".");
                Log.WriteException(LogType.Error, ex, true);
            }
        }

        // Use the set monitor (if any)
        private void graphics_PreparingDeviceSettings(
            object sender, PreparingDeviceSettingsEventArgs e
        ) {
            // The adapter is chosen only on the first device preparation. A missing, unreadable,
            // negative or out-of-range "Monitor index" falls back to the default adapter.
            if (!monitorSet) {
                int monitor = -1;
                try {
                    XElement elem;

                    // If "Monitor index" is set, store it
                    if (OptionsMenu.GetSettingFromXml(
                        Path.Combine(Engine.GetOptionsPath(), "options.xml"),
                        "Monitor index",
                        out elem
                    ))
                        monitor = elem.ToInt();
                }
                catch { }

                e.GraphicsDeviceInformation.Adapter = monitor > -1 &&
                    monitor < GraphicsAdapter.Adapters.Count ?
                        GraphicsAdapter.Adapters[monitor] :
                        GraphicsAdapter.DefaultAdapter;

                monitorSet = true;
            }

        }

        /// <summary>
        /// When the adapter is changed.
        /// </summary>
        /// <param name="manager"></param>
        private void Manager_OnAdapterChanged(GameManager manager) {
            Options.AdapterChanged(desktopResolution);
        }

        /// <summary>
        /// Stops the current mode.
        /// </summary>
        public override void StopCurrentMode() {
            base.StopCurrentMode();

            // Particles are cleared only when a mode exists and the particle system has been
            // created.
            if (currentMode != null && Engine.ParticleSystem != null) {
                Log.WriteLine("Clearing particle system");
                Engine.ParticleSystem.Clear();
            }

            DeathCardWidget.DisposeTarget();

            // A full forced collection after every mode stop, so the previous mode's objects are
            // reclaimed before the next mode starts.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        /// <summary>
        /// Activates the current game mode.
        /// </summary>
        /// <param name="currentTime"></param>
        protected override void ActivateMode(TimeSpan currentTime) {
            // Skipped once OnExiting has run.
            if (!exiting)
            {
                SetPointer(MousePointer.Default);
            }
            base.ActivateMode(currentTime);
        }

        /// <summary>
        /// When versions are compared.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="retrieved"></param>
        private void version_OnCompare(
            VersionChecker source, VersionInfo current, VersionInfo retrieved
        ) {

            // VersionInfo.Zero marks a failed download. It is only logged as a hint, and startup
            // continues.
            if (retrieved == VersionInfo.Zero) {
                string msg = "Could not download version string.";
                if (source.Error != null) {
                    msg += " (" + source.Error.GetType().Name + ": "
                      + source.Error.Message + ")";
                }

                Log.WriteLine(
                    LogType.Hint,
                    msg
                );
            }

            // If there IS a new version to download,
            if (retrieved > current) {
                // Shown only when the downloaded version is newer than the running one.
                UpdateWindow.Show(GUI, retrieved);
                UpdateWindow.Update();
            }
        }

        /// <summary>
        /// This is when the batch is ready to be ended, so we draw the images.
        /// </summary>
        protected override void EndDraw(SpriteBatch batch) {
            screenshotNotifier.Draw(batch);

            base.EndDraw(batch);
        }

        /// <summary>
        /// Activates the default game mode.
        /// </summary>
        protected override void ActivateDefaultMode() {

            // A new MusicEngine is created each time the default mode is activated. It is
            // published to Engine.Music before the title screen is constructed.
            musicEngine = new MusicEngine();

            Engine.Music = musicEngine;

            var mode = new Titlescreen(this);

            Log.WriteLine(
                "Switching to default mode (" + mode.ToStringInvariant() + ")"
            );

            SwitchMode(mode);
        }

        /// <summary>
        /// Set things to scale.
        /// </summary>
        protected override void Resized() {
            base.Resized();

            // Resized can fire before Initialize has finished. This guard keeps
            // SetScaleAndResolution from touching the GUI and Content before they are set up.
            if (!initialized) return;

            SetScaleAndResolution();

            if (currentMode != null) {
                currentMode.ResolutionChanged();
            }
        }

        /// <summary>
        /// Set the initial resolution.
        /// </summary>
        /// <returns>Whether the resolution changed</returns>
        protected override bool ChangeStartingResolution() {
            ChangeDisplayOptions();
            // Always returns false, even though ChangeDisplayOptions has applied a resolution.
            return false;
        }

        /// <summary>
        /// Change Display options
        /// </summary>
        public void ChangeDisplayOptions() {
            string modeString = "WindowMode.Windowed";
            Log.WriteLine(
                "Changing display mode to: " + Options.Resolution.Width + "x" +
                Options.Resolution.Height + ", " + modeString
            );
            SetResolution(Options.Resolution.Width,
                          Options.Resolution.Height);

            // Handle the window settings again
            var windowMode = Options.Fullscreen.Mode;
            Log.WriteLine("Trying to change window mode to " + windowMode.ToStringInvariant());
            // Borderless is switched off before toggling into fullscreen, and fullscreen is
            // toggled off before going borderless, so the window is never asked to be both at
            // once.
            if (windowMode == WindowMode.Fullscreen)
            {
                // Need to be fullscreen, but aren't, so try!
                if (!IsFullscreen)
                {
                    // Disable borderless mode if needed.
                    if (IsBorderless)
                    {
                        IsBorderless = false;
                    }
                    ToggleFullscreen();
                }
            }
            else if (windowMode == WindowMode.Borderless)
            {
                // Need to be borderless, but aren't, so try!
                if (!IsBorderless)
                {
                    // Disable fullscreen mode if needed.
                    if (IsFullscreen)
                    {
                        ToggleFullscreen();
                    }

                    IsBorderless = true;
                }
            }
            else
            {
                // Need to change to windowed mode.
                // Disable fullscreen mode if needed.
                if (IsFullscreen)
                {
                    ToggleFullscreen();
                }

                // Disable borderless mode if needed.
                if (IsBorderless)
                {
                    IsBorderless = false;
                }
            }

            // The NoVsync engine flag overrides the options menu; vsync is on only when both allow
            // it.
            SetVsync(
                !Engine.NoVsync && (bool)Options.Vsync.Value
            );
        }

        /// <summary>
        /// Returns a size, scale, and scale-count value for given resolution.
        /// </summary>
        /// <param name="height"></param>
        /// <param name="size"></param>
        /// <param name="scale"></param>
        /// <param name="scaleCount"></param>
        public void GetScaling(
            int height,
            out int size,
            out int scale,
            out int scaleCount
        ) {
            // Halves the height until it is 600 or less, doubling scale each time. 1080 gives size
            // 540, scale 2, count 1. 2160 gives 540, scale 4, count 2. 1440 goes to 720 and then
            // 360, giving scale 4, count 2, with size raised to the 540 floor. Heights at or below
            // 600 return scale 1, count 0 (480 gives size 540).
            scale = 1;
            scaleCount = 0;

            // This should be a really simple function.
            // Everything should just find the closest height
            // between 540 and 600.  That means subtract higher
            // resolutions by factors of two.
            while (height > 600) {
                scaleCount++;
                scale *= 2;
                height /= 2;
            }

            size = Math.Max(540,
                height
            );
        }

        /// <summary>
        /// Set the scale from the current resolution.
        /// </summary>
        public void SetScaleAndResolution() {

            Log.WriteLine("Setting scale and resolution");

            // Dispose errors are ignored and the reference is dropped anyway, so a failed dispose
            // never stops a new target from being created.
            if (BaseTarget != null && !BaseTarget.IsDisposed) {
                try {
                    BaseTarget.Dispose();
                }
                catch { }
            }

            // Will be recreated if needed
            BaseTarget = null;

            Log.WriteLine(
                "Resolution is " + Viewport.Width + "x" + Viewport.Height
            );

            // If the height is at or below 600, then don't scale
            if (Viewport.Height > 600) {

                // The working height is halved once and then clamped to 540..600. 1920x1080 gives
                // 540; 2560x1440 gives 720, clamped to 600; 3840x2160 gives 1080, also clamped to
                // 600. This differs from GetScaling, which keeps halving. The width keeps the
                // window's aspect ratio: 1920x1080 gives 960; 2560x1440 at height 600 gives
                // round(1066.67) = 1067.
                Log.WriteLine("Scaling: on");

                // Anywhere between 540 and 600 are immune to scaling
                int height = Calc.Clamp(Viewport.Height / 2, 540, 600);

                // The width will be scaled accordingly
                int newWidth = Calc.Round((double)height * Viewport.Width / Viewport.Height);

                Scaled = true;

                // Create the scaler only if needed
                if (Scale2x == null || Scale2x.IsDisposed) {

                    Log.WriteLine("Creating scaler");

                    Scale2x = new TBScale2x(Content, 0.1f);
                }

                // The GUI and cursor below are resized by the same ratio as this target. At
                // 1920x1080 scaled to 960x540, the cursor becomes 6x10 GUI units, so it still
                // appears 12x20 on screen.
                Log.WriteLine("Creating base render target");

                // The scaled target uses no multisampling (0), while the unscaled one below uses 4
                // samples. Both preserve contents across render-target switches.
                BaseTarget = new RenderTarget2D(
                    GraphicsDevice,
                    newWidth,
                    height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.Depth24Stencil8,
                    0,
                    RenderTargetUsage.PreserveContents
                );

                // Resize the GUI to match the scaling
                GUI.Resize(new Viewport(0, 0, newWidth, height));

                // Also make the cursor bigger to match
                GUI.CursorSize = new Point(
                    (int)(12f * newWidth / Viewport.Width),
                    (int)(20f * height / Viewport.Height)
                );
            }
            else {

                Log.WriteLine("Scaling: off");

                Scaled = false;

                Log.WriteLine("Creating base render target");

                // Create the base render target at current resolution
                BaseTarget = new RenderTarget2D(
                    GraphicsDevice,
                    Viewport.Width,
                    Viewport.Height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.Depth24Stencil8,
                    4,
                    RenderTargetUsage.PreserveContents
                );

                // Make sure the cursor size matches (don't bother with GUI resize)
                GUI.CursorSize = new Point(12, 20);
            }

            // The gamma and filter targets use the full viewport size, not the reduced base size,
            // so both are rebuilt on every resolution change. The filter target is force-disposed
            // so it is recreated at the new size.
            CreateGammaTarget();

            // Create the filter target
            CreateFilterTarget(true);
        }

        /// <summary>
        /// Create the gamma texture target.
        /// </summary>
        public void CreateGammaTarget() {

            if (gammaTarget != null && !gammaTarget.IsDisposed) {
                try {
                    gammaTarget.Dispose();
                }
                catch { }
            }

            // No gamma target is made when the factor is 1, so gammaTarget can be null after this.
            gammaTarget = null;

            // Create render target if needed
            if (Engine.Gamma.Factor != 1) {
                gammaTarget = new RenderTarget2D(
                    GraphicsDevice,
                    Viewport.Width,
                    Viewport.Height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.None,
                    0,
                    RenderTargetUsage.DiscardContents
                );
            }
        }

        /// <summary>
        /// Create the filter texture target.
        /// </summary>
        public void CreateFilterTarget(bool alwaysDispose = false) {

            // Without alwaysDispose, an existing target is disposed only when the filter is turned
            // off.
            if (alwaysDispose || !FilterEnabled) {

                if (FilterTarget != null && !FilterTarget.IsDisposed) {
                    try {
                        FilterTarget.Dispose();
                    }
                    catch { }
                }

                FilterTarget = null;
            }

            // Create filter render target
            if (FilterEnabled) {

                Log.WriteLine("Creating filter render target");

                FilterTarget = new RenderTarget2D(
                    GraphicsDevice,
                    Viewport.Width,
                    Viewport.Height,
                    false,
                    SurfaceFormat.Color,
                    DepthFormat.None,
                    0,
                    RenderTargetUsage.DiscardContents
                );
            }
        }

        /// <summary>
        /// When the game ends.
        /// </summary>
        protected override void EndRun() {
            base.EndRun();
            Options.Save();
            Tutorial.SaveToXml();
            DeathCard.Card.Exit();
        }

        /// <summary>
        /// Update the game.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime) {
            // Retrieve our dragdrop point and check it to see if it's valid.
            string dropFile = null;
            // Reading and clearing the path inside one lock means each drop is handled exactly
            // once, even if the SDL callback fires again between frames.
            lock (dragDropFileLock)
            {
                if (dragDropFile != null)
                {
                    dropFile = string.Copy(dragDropFile);
                    dragDropFile = null;
                }
            }
            // DetectCard runs every frame while the window is active, with a null path when
            // nothing was dropped. It also runs while inactive when a file has arrived, so a drop
            // onto an unfocused window is not lost.
            if (IsActive || dropFile != null)
            {
                SourceTexture card = CardDetection.DetectCard(GraphicsDevice, dropFile);
                if (card != null)
                {
                    Log.WriteLine("Death card detected");
                    queuedCards.Enqueue(card);
                }
            }

            UpdateWindow.Update();

            // Steam callbacks are pumped before the game update, so their results are visible to
            // this frame's logic.
            Engine.Steam.RunCallbacks();

            // Update everything now.
            base.Update(gameTime);

            Engine.Steam.Update();

            // Add cards to the game after the game's current logic has updated.
            // This prevents us from corrupting the current entity logic.
            if (queuedCards.Count > 0 && !Engine.GUI.Modal)
            {
                // This is reached only when no modal GUI is open. While a modal is open, or while
                // the current mode is not an IMidBossGameMode, cards stay in the queue and are
                // retried every frame.
                var mMode = currentMode as IMidBossGameMode;
                if (mMode != null)
                {
                    mMode.ProcessCards(queuedCards);
                }
            }
        }

        /// <summary>
        /// Draw the game.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
        }

        /// <summary>
        /// When the game is exiting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OnExiting(object sender, ExitingEventArgs args) {

            // Make sure we turned off the music engine's fallbacks.
            MusicEngine.Exit();
            // Set before base.OnExiting so that any mode activation during shutdown skips the
            // cursor change in ActivateMode.
            exiting = true;

            // Exit it.
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Switch the current mode.
        /// </summary>
        /// <param name="mode"></param>
        public override void SwitchMode(GameMode mode) {
            base.SwitchMode(mode);

            // The screenshot format is copied only at switch time, so later changes to
            // Engine.PngScreenshots reach a mode only on its next switch. A null mode is skipped.
            if (mode != null)
                mode.PngScreenshots = Engine.PngScreenshots;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether to show the FPS counter.
        /// </summary>
        public bool ShowFps {
            get { return showFps; }
            // Requires Initialize to have run, since fps is null before then.
            set {
                showFps = value;
                fps.Enabled = showFps;
            }
        }

        ////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Whether to smooth shadows.  Looks less pixelated.
        /// </summary>
        public bool SmoothShadows {
            get { return smoothShadows; }
            set { smoothShadows = value; }
        }

        /// <summary>
        /// Returns whether or not il_y a un filtre right now.
        /// </summary>
		public bool FilterEnabled {
			get { return Filter != GraphicsFilter.None; }
		}

        /// <summary>
        /// The applied graphics filter.
        /// </summary>
		public GraphicsFilter Filter {
			get { return filter; }
			// Setting None disposes the filter target; setting any other filter creates one at the
			// current viewport size.
			set {
                filter = value;

                // Create / destroy target as necessary
                CreateFilterTarget();
            }
        }

        /// <summary>
        /// The current Retro mode.
        /// </summary>
        public RetroMode RetroMode {
            get { return retro.Mode; }
            set { retro.Mode = value; }
        }

        /// <summary>
        /// The filter target.
        /// </summary>
        public RenderTarget2D FilterTarget {
            get { return filterTarget; }
            set { filterTarget = value; }
        }

        /// <summary>
        /// Currently scaled.
        /// </summary>
        public bool Scaled {
            get { return scaled; }
            set { scaled = value; }
        }

        /// <summary>
        /// The current base render target.
        /// </summary>
        public RenderTarget2D BaseTarget {
            get { return baseTarget; }
            set { baseTarget = value; }
        }

        /// <summary>
        /// The current gamma render target.
        /// </summary>
        public RenderTarget2D GammaTarget {
            get { return gammaTarget; }
            set { gammaTarget = value; }
        }

        /// <summary>
        /// The double sizer.
        /// </summary>
        public TBScale2x Scale2x {
            get { return scale2x; }
            set { scale2x = value; }
        }

        public Retro Retro {
            get { return retro; }
        }

        public Sketch Sketch {
            get { return sketch; }
        }

        public MusicEngine MusicEngine {
            get { return musicEngine; }
        }

        public GameMode Mode {
            get { return currentMode; }
        }

        public ScreenshotNotifier ScreenshotNotifier {
            get { return screenshotNotifier; }
        }

        public MousePointer CurrentPointer
        {
            get { return curPointer; }
        }

        #endregion
    }
}
