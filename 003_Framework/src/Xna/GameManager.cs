/*
 * Runs the game loop around a virtual screen of fixed size. It picks a back buffer size and
 * centres the virtual screen in it as a viewport, choosing a fullscreen display mode when needed.
 * It swaps GameMode objects between frames and captures keys for rebinding. It also binds
 * screenshot keys and sets SDL hardware cursors. Initialize measures the desktop and applies the
 * first resolution, and LoadContent then runs PostInit and the subclass's ActivateDefaultMode.
 * SwitchMode only queues a mode, and Update applies it, while Draw renders the current mode into
 * the viewport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SDL2;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna {
    public abstract partial class GameManager : Game {
        protected GraphicsDeviceManager graphics;
        /// <summary>
        /// The mode that receives Update, Draw and resize notices; it is replaced only inside
        /// ActivateMode.
        /// </summary>
        protected GameMode currentMode;
        /// <summary>
        /// Set by SwitchMode and cleared by ActivateMode, so a mode change always happens at the
        /// start of an Update rather than mid-frame.
        /// </summary>
        bool switchingModes;
        GameMode nextMode;
        RenderTarget2D defaultTarget;
        RenderTarget2D screenshotTarget;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Whether the window was active at the last base.Update; Update uses it to run base.Update
        /// either before or after the mode's update.
        /// </summary>
        bool wasActive;
        /// <summary>
        /// Lets the very first Update be skipped entirely if the window starts inactive.
        /// </summary>
        bool vSync, mouseVisible, firstRun = true, startFullscreen;
        /// <summary>
        /// Set when leaving fullscreen so the next Update can force the back buffer back to
        /// expectedSize.
        /// </summary>
        bool checkSize;
        Point expectedSize;
        SDLCursor currentCursor;
        [Obsolete] public void FixViewport() {}
        /// <summary>
        /// Actual back buffer size; in fullscreen it can exceed the virtual size, and half the
        /// difference becomes each border.
        /// </summary>
        Point size;
        /// <summary> Virtual screen width </summary>
        int screenWidth;
        /// <summary> Virtual screen height </summary>
        int screenHeight;
        /// <summary>
        /// Centred rectangle of the virtual screen inside the back buffer, read through the
        /// clamping Viewport property.
        /// </summary>
        Viewport viewport;
        FullscreenMode fullscreenMode;
        /// <summary>
        /// Desktop width/height rounded to one decimal, e.g. 1920/1080 gives 1.8 and 1920/1200
        /// gives 1.6; display modes must round to the same value.
        /// </summary>
        protected double aspectRatio;
        TimeSpan doubleClickTime;
        GUIManager gui;
        /// <summary>
        /// While true, the mode's input handler is pumped for a key to hand to keybinder.
        /// </summary>
        bool bindingKey;
        IKeybinder keybinder;
        Effect blankEffect;
        /// <summary>
        /// Guards PostInit so it runs once even if LoadContent is called again.
        /// </summary>
        bool postInitDone;

        /// <summary>
        /// Only stores settings; no graphics device exists yet, so the resolution is applied later
        /// in Initialize. The screenshot key list starts with the single given key.
        /// </summary>
        public GameManager(int screenWidth, int screenHeight, bool vSync = true, bool mouseVisible = true,
                           bool fullscreen = false, FullscreenMode fullscreenMode = FullscreenMode.PillarBox,
                           Keys screenshotKey = Keys.F12) : base() {
            Content = new ContentManagerEx(Services, "Content");

            graphics = new GraphicsDeviceManager(this);
            startFullscreen = fullscreen;

            this.vSync = vSync;
            this.mouseVisible = mouseVisible;
            this.screenWidth = screenWidth;
            this.screenHeight = screenHeight;
            this.fullscreenMode = fullscreenMode;

            screenshotKeys = new List<Keys>();
            screenshotKeys.Add(screenshotKey);
        }

        #region Screen size management

        /// <summary>
        /// The target state is read before toggling. When going back to windowed after presentation
        /// parameters exist, the current viewport size is stored so Update can restore that window
        /// size.
        /// </summary>
        public void ToggleFullscreen() {
            bool fullscreen = !IsFullscreen;
            if (!fullscreen && presentationParameters != null) {
                checkSize = true;
                expectedSize = new Point(Viewport.Width, Viewport.Height);
            }
            graphics.ToggleFullScreen();
            SetResolution(fullscreen);
            Resized();
        }

        /// <summary>
        /// The cloned parameters are what IsFullscreen reads, so it reflects the last applied
        /// state. In borderless mode the window is resized to the desktop size with one extra pixel
        /// of height.
        /// </summary>
        void ApplyGraphicsChanges() {
            graphics.ApplyChanges();
            presentationParameters = GraphicsDevice.PresentationParameters.Clone();

            if (IsBorderless) {
                SDL.SDL_SetWindowSize(Window.Handle, desktopResolution.X, desktopResolution.Y+1);
            }
        }

        public void ToggleVsync() {
            SetVsync(!vSync);
        }

        /// <summary>
        /// Applies at once, unlike SetResolution with applyChanges false.
        /// </summary>
        public void SetVsync(bool val) {
            vSync = val;
            graphics.SynchronizeWithVerticalRetrace = vSync;
            ApplyGraphicsChanges();
        }

        /// <summary>
        /// Keeps the current fullscreen state, then Resized recomputes the centred viewport for the
        /// new virtual size.
        /// </summary>
        public void SetResolution(int width, int height, bool applyChanges = true) {
            screenWidth = width;
            screenHeight = height;

            SetResolution(IsFullscreen, applyChanges);
            Resized();
        }

        /// <summary>
        /// Windowed, the back buffer equals the virtual size. Fullscreen modes are searched in
        /// adapter order, and the first match wins, always requiring the desktop aspect ratio.
        /// First it looks for the exact size, then LetterBox tries the same width and a taller
        /// height, or PillarBox the same height and a wider width. Last, any mode at least as large
        /// is tried. If nothing matches, the virtual size is kept.
        /// </summary>
        protected virtual void SetResolution(bool fullscreen, bool applyChanges = true) {
            size = new Point(screenWidth, screenHeight);

            if (fullscreen) {
                Point? bestMode = null;
                foreach (DisplayMode displayMode in GraphicsDevice.Adapter.SupportedDisplayModes[SurfaceFormat.Color]) {
                    if (displayMode.Width == screenWidth && displayMode.Height == screenHeight && Math.Round((double)displayMode.Width / displayMode.Height, 1, MidpointRounding.AwayFromZero) == aspectRatio) {
                        bestMode = new Point(displayMode.Width, displayMode.Height);
                        break;
                    }
                }
                // Example: virtual 1280x720 on a 16:10 desktop (1.6). 1280x720 rounds to 1.8 and
                // is skipped; LetterBox can then pick 1280x800, leaving (800-720)/2 = 40 pixel
                // bars above and below.
                if (bestMode == null) {
                    if (fullscreenMode == FullscreenMode.LetterBox) {
                        foreach (DisplayMode displayMode in GraphicsDevice.Adapter.SupportedDisplayModes[SurfaceFormat.Color]) {
                            if (displayMode.Width == screenWidth && displayMode.Height >= screenHeight && Math.Round((double)displayMode.Width / displayMode.Height, 1, MidpointRounding.AwayFromZero) == aspectRatio) {
                                bestMode = new Point(displayMode.Width, displayMode.Height);
                                break;
                            }
                        }
                    } else if (fullscreenMode == FullscreenMode.PillarBox) {
                        foreach (DisplayMode displayMode in GraphicsDevice.Adapter.SupportedDisplayModes[SurfaceFormat.Color]) {
                            if (displayMode.Width >= screenWidth && displayMode.Height == screenHeight && Math.Round((double)displayMode.Width / displayMode.Height, 1, MidpointRounding.AwayFromZero) == aspectRatio) {
                                bestMode = new Point(displayMode.Width, displayMode.Height);
                                break;
                            }
                        }
                    }

                    if (bestMode == null) {
                        foreach (DisplayMode displayMode in GraphicsDevice.Adapter.SupportedDisplayModes[SurfaceFormat.Color]) {
                            if (displayMode.Width >= screenWidth && displayMode.Height >= screenHeight && Math.Round((double)displayMode.Width / displayMode.Height, 1, MidpointRounding.AwayFromZero) == aspectRatio) {
                                bestMode = new Point(displayMode.Width, displayMode.Height);
                                break;
                            }
                        }
                    }
                }

                if (bestMode != null) {
                    size.X = bestMode.Value.X;
                    size.Y = bestMode.Value.Y;
                }
            }

            if (graphics == null) { // Keep this for backwards compatibility
                graphics = new GraphicsDeviceManager(this);
            }
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.PreferredBackBufferWidth = size.X;
            graphics.PreferredBackBufferHeight = size.Y;
            graphics.PreferMultiSampling = false;
            graphics.IsFullScreen = fullscreen;

            if (gui != null) {
                // Same centred rectangle that Resized computes, so the GUI is positioned before
                // changes are applied.
                gui.Resize(new Viewport((size.X - screenWidth)/2, (size.Y - screenHeight)/2, screenWidth, screenHeight));
            }
            // Passing false lets a caller change more settings before a single ApplyChanges.
            if (applyChanges)
                ApplyGraphicsChanges();
        }

        #endregion

        #region Loading & initialization

        /// <summary>
        /// PostInit and mode activation need the created graphics device, and the default mode is
        /// activated last so it starts with the final viewport and vsync settings.
        /// </summary>
        protected override void LoadContent() {
            blankEffect = new BasicEffect(GraphicsDevice);
            spriteBatch = new SpriteBatch(GraphicsDevice);

            GraphicsDevice.SetDefaultTarget(defaultTarget);

            PostInit();
            ActivateDefaultMode();
        }

        /// <summary>
        /// Keeps the existing target when it is live and already matches the viewport size;
        /// otherwise it disposes it, ignoring errors, and creates a new one that preserves its
        /// contents between uses.
        /// </summary>
        internal void CreateScreenshotTarget() {
            if (screenshotTarget != null && !screenshotTarget.IsDisposed && screenshotTarget.Width == Viewport.Width && screenshotTarget.Height == Viewport.Height)
                return;

            if (screenshotTarget != null) {
                if (!screenshotTarget.IsDisposed)
                    try { screenshotTarget.Dispose(); } catch {}
                screenshotTarget = null;
            }

            screenshotTarget = new RenderTarget2D(GraphicsDevice, Viewport.Width, Viewport.Height, false,
                SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.PreserveContents);
        }

        protected override void UnloadContent() {
        }
        #endregion

        /// <summary>
        /// Example: back buffer 1920x1080 and virtual 1280x720 give a viewport at (320,180). The
        /// GUI and current mode are told, and the screenshot target is resized last.
        /// </summary>
        protected virtual void Resized() {
            Viewport = new Viewport((size.X - screenWidth)/2, (size.Y - screenHeight)/2, screenWidth, screenHeight);

            if (gui != null) {
                gui.Resize(Viewport);
            }

            if (currentMode != null) {
                currentMode.ResolutionChanged();
            }

            // Moves the window so it fits on the desktop with a one pixel margin. Example: desktop
            // 1920 wide, width 1280, X 700; 700+1280 >= 1920, so X becomes 1920-1280-1 = 639.
            if(!IsFullscreen) {
                var windowPos = Window.GetPosition();
                if (windowPos.X + screenWidth >= desktopResolution.X)
                    windowPos.X = desktopResolution.X - screenWidth - 1;
                if (windowPos.Y + screenHeight >= desktopResolution.Y)
                    windowPos.Y = desktopResolution.Y - screenHeight - 1;
                if (windowPos.X < 0) windowPos.X = 0;
                if (windowPos.Y < 0) windowPos.Y = 0;
                Window.SetPosition(windowPos);
            }

            CreateScreenshotTarget();
        }

        /// <summary>
        /// Set in Initialize and SwitchAdapters from the adapter's current display mode.
        /// </summary>
        protected Point desktopResolution;
        PresentationParameters presentationParameters;
        /// <summary>
        /// Compared with the device's adapter every Update to notice the window moving to another
        /// adapter.
        /// </summary>
        GraphicsAdapter currentAdapter;
        public event Action<GameManager> OnAdapterChanged;

        /// <summary>
        /// Win32 only; Initialize calls it only when the platform is Win32NT.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();

        /// <summary>
        /// The resolution is chosen before base.Initialize. Presentation parameters are captured
        /// afterwards, and until then IsFullscreen falls back to graphics.IsFullScreen.
        /// </summary>
        protected override void Initialize() {
            currentAdapter = GraphicsDevice.Adapter;
            desktopResolution = new Point(GraphicsDevice.Adapter.CurrentDisplayMode.Width, GraphicsDevice.Adapter.CurrentDisplayMode.Height);
            aspectRatio = Math.Round((double)GraphicsDevice.Adapter.CurrentDisplayMode.Width / GraphicsDevice.Adapter.CurrentDisplayMode.Height, 1, MidpointRounding.AwayFromZero);  // e.g. 16:9 or 16:10

            if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                doubleClickTime = TimeSpan.FromMilliseconds(GetDoubleClickTime());
            } else {
                // doubleclick is not detected on linux and osx without adding this method to sdl, as far as i know
                doubleClickTime = TimeSpan.FromMilliseconds(500);
            }

            SetResolution(startFullscreen);

            // Inputs in this list can never be bound; AnyKey ignores them and keeps waiting.
            reservedKeys = new List<ButtonOrKey>();
            reservedKeys.Add(new ButtonOrKey(MouseButton.None));  // Prevents crash in case of assigning a nonexistant mouse button (3+ buttons)
            reservedKeys.Add(new ButtonOrKey(Keys.None));  // Otherwise keyboards with less than 122 keys would make the game crash
            reservedKeys.Add(new ButtonOrKey(Keys.LeftWindows)); // For operating system background switching
            reservedKeys.Add(new ButtonOrKey(Keys.RightWindows));

            base.Initialize();

            presentationParameters = GraphicsDevice.PresentationParameters.Clone();
        }

        /// <summary>
        /// Applies viewport, window position, vsync and mouse visibility once the device exists.
        /// </summary>
        void PostInit() {
            if (postInitDone)
                return;

            postInitDone = true;

            Resized();
            SetVsync(vSync);
            IsMouseVisible = mouseVisible;
        }

        #region Console & GUI Management

        /// <summary>
        /// Must be called before the GUI is used. It wires SDL text input and clipboard access,
        /// swallowing clipboard write errors, and copies the current hardware cursor size if one is
        /// set.
        /// </summary>
        public void InitializeGUI(Font defaultFont) {
            gui = new GUIManager(this, defaultFont);
            TextInputEXT.Attach(Window);
            gui.TextInput = new FNATextInput();
            gui.GetClipboardDataDelegate = SDL.SDL_GetClipboardText;
            gui.SetClipboardDataDelegate = text => {
                try {
                    SDL.SDL_SetClipboardText(text);
                } catch {}
            };
            gui.Resize(Viewport);
            if (currentCursor != null)
                gui.CursorSize = new Point(currentCursor.Width, currentCursor.Height);
        }

        #endregion

        #region Mode switching

        /// <summary>
        /// Only queues the mode; the next Update calls ActivateMode.
        /// </summary>
        public virtual void SwitchMode(GameMode mode) {
            switchingModes = true;
            nextMode = mode;
        }

        /// <summary>
        /// Leaves currentMode set; ActivateMode replaces it right after.
        /// </summary>
        public virtual void StopCurrentMode() {
            if (currentMode != null) {
                currentMode.Stop();
                currentMode.UnloadContent();
            }
        }

        protected abstract void ActivateDefaultMode();

        /// <summary> Can be overriden to change the resolution in the next windowed game
        /// if the monitor is smaller than screenWidth and screenHeight </summary>
        protected virtual bool ChangeStartingResolution() {
            return true;
        }

        /// <summary>
        /// On the first activation in a window, the window is centred when ChangeStartingResolution
        /// returns true, e.g. desktop 1920x1080 and 1280x720 give (320,180). The old mode is
        /// stopped and unloaded, then the new one loads content, binds keys and starts, in that
        /// order.
        /// </summary>
        protected virtual void ActivateMode(TimeSpan currentTime) {
            if (!IsFullscreen && currentMode == null) {
                bool updateSize = ChangeStartingResolution();
                if (updateSize) {  // Only on first startup
                    int width = screenWidth;
                    int height = screenHeight;

                    var pos = new Point((desktopResolution.X - width)/2, (desktopResolution.Y - height)/2);
                    Window.SetPosition(pos);
                }
            }

            StopCurrentMode();

            currentMode = nextMode;
            currentMode.LoadContent(currentTime);

            switchingModes = false;

            currentMode.BindKeys();
            currentMode.Start(currentTime);
        }

        /// <summary>
        /// Starts key capture; the chosen input arrives through AnyKey from the current mode's
        /// input handler.
        /// </summary>
        protected virtual void KeybindRequested(IKeybinder keybinder) {
            bindingKey = true;
            this.keybinder = keybinder;
            if (currentMode != null)
                currentMode.inputHandler.AnyKey(AnyKey);
        }

        /// <summary>
        /// Escape cancels the bind, and a reserved input re-registers the listener and keeps
        /// capture going. Any other input is bound. Capture state is cleared in every case except
        /// the reserved one, including when keybinder is null.
        /// </summary>
        void AnyKey(TimeSpan totalGameTime, ButtonOrKey input) {
            if (!bindingKey)
                return;

            if (keybinder != null) {
                if (input.Key == Keys.Escape) {
                    keybinder.CancelBind();
                } else if (!reservedKeys.Contains(input)) {
                    keybinder.BindKey(input);
                } else {
                    if (currentMode != null)
                        currentMode.inputHandler.AnyKey(AnyKey);
                    return;
                }
            }

            bindingKey = false;
            keybinder = null;
        }

        #endregion

        /// <summary>
        /// Re-measures the desktop and aspect ratio for the new adapter and raises
        /// OnAdapterChanged; the resolution itself is not reapplied here.
        /// </summary>
        public void SwitchAdapters() {
            currentAdapter = GraphicsDevice.Adapter;
            desktopResolution = new Point(GraphicsDevice.Adapter.CurrentDisplayMode.Width, GraphicsDevice.Adapter.CurrentDisplayMode.Height);
            aspectRatio = Math.Round((double)GraphicsDevice.Adapter.CurrentDisplayMode.Width / GraphicsDevice.Adapter.CurrentDisplayMode.Height, 1, MidpointRounding.AwayFromZero);  // e.g. 16:9 or 16:10

            if (OnAdapterChanged != null)
                OnAdapterChanged(this);
        }

        /// <summary>
        /// Order per frame: adapter check, scheduled sounds, pending window size, key rebinding,
        /// queued mode switch, then base and mode updates.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            if (currentAdapter != GraphicsDevice.Adapter) {
                SwitchAdapters();
            }

            SoundScheduler.Update(gameTime.TotalGameTime);

            // Runs once after leaving fullscreen, correcting the back buffer if the platform
            // restored a different window size.
            if (checkSize) {
                if (GraphicsDevice.PresentationParameters.BackBufferWidth != expectedSize.X || GraphicsDevice.PresentationParameters.BackBufferHeight != expectedSize.Y) {
                    graphics.PreferredBackBufferWidth = expectedSize.X;
                    graphics.PreferredBackBufferHeight = expectedSize.Y;
                    ApplyGraphicsChanges();
                }

                checkSize = false;
            }

            bool updatedFirstTime = false;

            if (currentMode != null && currentMode.rebindKeys) {
                currentMode.BindKeys();
                currentMode.rebindKeys = false;
            }

            // Switching here lets the new mode get its first Update in the same frame.
            if (switchingModes)
                ActivateMode(gameTime.TotalGameTime);

            if (!IsActive && firstRun) {
                firstRun = false;
                return;
            }

            // Together with the block below, base.Update runs exactly once per frame, except on a
            // skipped first inactive frame: before the mode when the window was active, after it
            // otherwise.
            if (wasActive) {
                base.Update(gameTime);
                wasActive = IsActive;
                updatedFirstTime = true;
            }

            if (currentMode != null) {
                // While capturing a key, keyboard and mouse events are handled here for player
                // index 0, with the activity flag passed through.
                if (bindingKey)
                    currentMode.inputHandler.Keyboard.HandleEvents(gameTime.TotalGameTime, 0, IsActive);
                if (bindingKey)
                    currentMode.inputHandler.Mouse.HandleEvents(gameTime.TotalGameTime, 0, IsActive, false, null);
                currentMode.Update(gameTime.TotalGameTime);
            }

            if (!wasActive && !updatedFirstTime) {
                base.Update(gameTime);
                wasActive = IsActive;
            }
        }

        public void Quit() {
            Exit();
        }

        /// <summary>
        /// Resets to the default target and forces the device viewport to the centred one. If the
        /// mode left a render target bound, its first target is unbound and stretched over the
        /// whole current viewport before EndDraw.
        /// </summary>
        protected override void Draw(GameTime gameTime) {
            GraphicsDevice.RestoreDefaultTarget();

            var currentViewport = GraphicsDevice.Viewport;
            bool resetViewport = currentViewport.Bounds != Viewport.Bounds;
            if (resetViewport)
                GraphicsDevice.SetViewport(Viewport);
            if (currentMode != null) {
                currentMode.Draw(gameTime.TotalGameTime);
            } else {
                GraphicsDevice.Clear(Color.Black);
            }

            var oldRenderTargets = GraphicsDevice.GetRenderTargets();
            if (oldRenderTargets != null && oldRenderTargets.Length > 0) {
                GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw((RenderTarget2D)oldRenderTargets[0].RenderTarget, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                spriteBatch.End();
            }

            EndDraw(spriteBatch);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Hook for subclasses to draw after the mode's output reaches the back buffer.
        /// </summary>
        protected virtual void EndDraw(SpriteBatch batch) {
        }

        #region HW cursors

        public void SetHardwareCursor(SourceTexture texture, Point? hotSpot = null) {
            SetHardwareCursor(texture.ToCursorPtr(), hotSpot);
        }

        public void SetHardwareCursor(Texture2D texture, Point? hotSpot = null) {
            SetHardwareCursor(texture.ToCursorPtr(), hotSpot);
        }

        /// <summary>
        /// A null hot spot means the top-left pixel.
        /// </summary>
        public void SetHardwareCursor(IntPtr surface, Point? hotSpot) {
            if (hotSpot == null)
                hotSpot = Point.Zero;
            var cursor = new SDLCursor(surface, hotSpot.Value.X, hotSpot.Value.Y);
            SetHardwareCursor(cursor);
        }

        /// <summary>
        /// The new cursor is made active before the old one is freed. Passing false keeps the
        /// previous cursor alive for the caller to reuse.
        /// </summary>
        public void SetHardwareCursor(SDLCursor cursor, bool disposeCurrent = true) {
            SDL.SDL_SetCursor(cursor.Cursor);
            if (disposeCurrent && currentCursor != null)
                currentCursor.Dispose();
            currentCursor = cursor;
        }

        public partial class SDLCursor {
            /// <summary>
            /// Owns both the SDL surface and the cursor built from it; Dispose frees both.
            /// </summary>
            public IntPtr Surface, Cursor;

            public SDLCursor(IntPtr surface, int x, int y) {
                Surface = surface;
                Cursor = SDL.SDL_CreateColorCursor(surface, x, y);
            }

            public void Dispose() {
                SDL.SDL_FreeCursor(Cursor);
                SDL.SDL_FreeSurface(Surface);
            }
        }

        #endregion
        #region Keybinding


        /// <summary>
        /// Stops and unloads the current mode before the base exit handling.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args) {
            StopCurrentMode();

            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Moves the TakeScreenshot binding from the old keys to the new ones on the current mode.
        /// The stored list is replaced even when no mode is active.
        /// </summary>
        public void RebindScreenshotKeys(IEnumerable<Keys> keys) {
            if (currentMode != null) {
                foreach (Keys key in screenshotKeys) {
                    currentMode.inputHandler.Unbind(key, 0, KeyboardEvent.TAP_DOWN);
                }
                foreach (Keys key in keys) {
                    currentMode.inputHandler.Bind(key, 0, KeyboardEvent.TAP_DOWN, currentMode.TakeScreenshot);
                }
            }

            screenshotKeys.Clear();
            screenshotKeys.AddRange(keys);
        }

        /// <summary>
        /// If from is not in the list, to is still added and nothing is unbound; adding a key
        /// already present leaves it listed twice.
        /// </summary>
        public void RebindScreenshotKey(Keys from, Keys to) {
            bool removed = screenshotKeys.Remove(from);
            screenshotKeys.Add(to);

            if (currentMode != null) {
                if (removed)
                    currentMode.inputHandler.Unbind(from, 0, KeyboardEvent.TAP_DOWN);
                currentMode.inputHandler.Bind(to, 0, KeyboardEvent.TAP_DOWN, currentMode.TakeScreenshot);
            }
        }

        List<ButtonOrKey> reservedKeys;

        #endregion

        public bool VSync {
            get { return vSync; }
        }

        public RenderTarget2D DefaultTarget {
            get { return defaultTarget; }
        }

        public RenderTarget2D ScreenshotTarget {
            get { return screenshotTarget; }
        }

        [Obsolete("Use ScreenshotKeys instead")]
        public Keys ScreenshotKey {
            // Throws when the key list is empty.
            get { return screenshotKeys[0]; }
        }

        public IEnumerable<Keys> ScreenshotKeys {
            // Returns a projection rather than the list, so callers cannot cast it back and modify
            // it.
            get { return screenshotKeys.Select(k => k); }
        }

        List<Keys> screenshotKeys;

        public List<ButtonOrKey> ReservedKeys {
            get { return reservedKeys; }
        }

        /// <summary>
        /// When the stored viewport reaches past the back buffer, its width and height are cut to
        /// fit and the cut is kept. Example: X 320 and width 1280 with a 1280 wide back buffer give
        /// width 960, until Resized sets it again.
        /// </summary>
        public Viewport Viewport {
            get {
                if (viewport.X + viewport.Width > GraphicsDevice.PresentationParameters.BackBufferWidth ||
                    viewport.Y + viewport.Height > GraphicsDevice.PresentationParameters.BackBufferHeight) {
                    viewport.Width = GraphicsDevice.PresentationParameters.BackBufferWidth - viewport.X;
                    viewport.Height = GraphicsDevice.PresentationParameters.BackBufferHeight - viewport.Y;
                }
                return viewport;
            }
            protected set {
                viewport = value;
            }
        }

        /// <summary>
        /// Reflects the last applied presentation parameters, not pending changes on graphics.
        /// </summary>
        public bool IsFullscreen {
            get {
                if (presentationParameters == null)
                    return graphics.IsFullScreen;
                return presentationParameters.IsFullScreen;
            }
        }

        public GUIManager GUI {
            get { return gui; }
        }

        public TimeSpan DoubleClickTime {
            get { return doubleClickTime; }
        }

        public new ContentManagerEx Content {
            get { return (ContentManagerEx)base.Content; }
            set { base.Content = value; }
        }

        public bool SwitchingModes {
            get { return switchingModes; }
        }

        public GameMode NextMode {
            get { return nextMode; }
        }

        /// <summary>
        /// Fullscreen takes precedence over borderless when both flags are set.
        /// </summary>
        public WindowMode WindowMode {
            get {
                if (IsFullscreen)
                    return Xna.WindowMode.Fullscreen;
                else if (IsBorderless)
                    return Xna.WindowMode.FullscreenWindowed;
                return Xna.WindowMode.Windowed;
            }
        }

        /// <summary>
        /// ApplyGraphicsChanges reads this to stretch a borderless window over the desktop.
        /// </summary>
        public bool IsBorderless {
            get {
                return Window.IsBorderlessEXT;
            }
            set {
                Window.IsBorderlessEXT = value;
            }
        }
    }
}
