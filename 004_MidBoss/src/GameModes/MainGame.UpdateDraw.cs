/*
 * Runs the main game mode's per-frame work: `Update` advances simulation and input, `Step`
 * refreshes path preview and tutorial checks, and `Draw` composes the frame. `Update` builds
 * `timeScalar` from hitstop, the global scalar, a dying player and every `TimeScalars` entry, maps
 * the mouse into base-target coordinates, then updates the GUI, input, autosave, nearby entities
 * and items. It then ticks the turn handler in a loop capped at about 13 ms of real time. `Draw`
 * pushes up to three render targets (gamma, then filter, then base) and pops them in reverse, each
 * pop drawing the inner target into the next one out. Most view properties forward to the manager
 * cast to `Manager`.
 */
namespace MidBoss.GameModes
{
    using Galsavel.Framework;
    using Galsavel.Framework.Random;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.GUI;
    using Galsavel.Framework.Xna.Input;
    using MidBoss.Combat;
    using MidBoss.Convo;
    using MidBoss.Entities;
    using MidBoss.Entities.Abilities;
    using MidBoss.Entities.StatusEffects;
    using MidBoss.Environments;
    using MidBoss.GUI;
    using MidBoss.Input;
    using MidBoss.Items;
    using MidBoss.PC;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using MidBoss.Graphics;

    public partial class MainGame : SteppedGameMode, IMidBossGameMode
    {
        #region Hit Effects

        /// <summary>
        /// Every value here is multiplied into `timeScalar` on each `Update`, so an entry of 1 has
        /// no effect and an entry of 0 makes the whole product 0.
        /// </summary>
        public Dictionary<string, float> TimeScalars { get { return timeScalars; } }

        #endregion

        #region Assets

        public Renderer Render
        {
            get { return render; }
        }

        public Point MousePos
        {
            get { return mousePos; }
        }

        /// <summary>
        /// The size of the base render target when there is one, otherwise the viewport size; with
        /// a 640x360 base target and a 1280x720 viewport this returns 640.
        /// </summary>
        public int Width
        {
            get { return (BaseTarget == null) ? Viewport.Width : BaseTarget.Width; }
        }

        public int Height
        {
            get { return (BaseTarget == null) ? Viewport.Height : BaseTarget.Height; }
        }

        #endregion

        #region View

        /// <summary>
        /// Looked up by the player's current floor on every access, and null when the save holds no
        /// level for that floor.
        /// </summary>
        private Level level
        {
            get
            {
                if (!save.Levels.ContainsKey(player.Floor))
                {
                    return null;
                }

                return save.Levels[player.Floor];
            }
        }

        public TurnHandler TurnHandler
        {
            get
            {
                if (level == null)
                {
                    return null;
                }

                return level.TurnHandler;
            }
        }

        private Player player
        {
            get
            {
                return save.Player;
            }

            set
            {
                save.Player = value;
            }
        }

        /// <summary>
        /// These properties cast `manager` to `Manager` on each access, so they throw an
        /// `InvalidCastException` if the manager is any other type.
        /// </summary>
        public bool Scaled
        {
            get { return ((Manager)manager).Scaled; }
            set { ((Manager)manager).Scaled = value; }
        }

        public RenderTarget2D BaseTarget
        {
            get { return ((Manager)manager).BaseTarget; }
            set { ((Manager)manager).BaseTarget = value; }
        }

        public TBScale2x Scale2x
        {
            get { return ((Manager)manager).Scale2x; }
            set { ((Manager)manager).Scale2x = value; }
        }

        public bool FilterEnabled
        {
            get { return ((Manager)manager).FilterEnabled; }
        }

        public GraphicsFilter Filter
        {
            get { return ((Manager)manager).Filter; }
            set { ((Manager)manager).Filter = value; }
        }

        public RetroMode RetroMode
        {
            get { return ((Manager)manager).RetroMode; }
            set { ((Manager)manager).RetroMode = value; }
        }

        public RenderTarget2D FilterTarget
        {
            get { return ((Manager)manager).FilterTarget; }
            set { ((Manager)manager).FilterTarget = value; }
        }

        public RenderTarget2D GammaTarget
        {
            get { return ((Manager)manager).GammaTarget; }
        }

        public Retro Retro
        {
            get { return ((Manager)manager).Retro; }
        }

        public Sketch Sketch
        {
            get { return ((Manager)manager).Sketch; }
        }

        /// <summary>
        /// True while any of the listed windows, a topmost modal or a prompt is open; `Update` uses
        /// it to hide the controls overlay.
        /// </summary>
        public bool InMenu
        {
            get
            {
                return mainMenu.Visible || statusMenu.Visible || formsWindow.Visible || equipWindow.Visible
                    || Options.Menu.Visible || statisticsView.Visible || GUI.GetTopmostModal() != null
                    || GUI.GetPrompt() != null;
            }
        }

        public Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

        public InputHandler InputHandler
        {
            get { return inputHandler; }
        }

        /// <summary>
        /// Needs the player's own respawn flag and a `Lives` count other than zero; any nonzero
        /// count, negative included, passes.
        /// </summary>
        public bool CanRespawn { get { return player.CanRespawn && player.Lives != 0; } }

        #endregion

        #region Booleans

        /// <summary>
        /// The setter also writes `Engine.InstantMoves`, so moves resolve instantly exactly while
        /// traveling is set.
        /// </summary>
        private bool traveling
        {
            get { return _traveling; }

            set
            {
                _traveling = value;
                Engine.InstantMoves = _traveling;
            }
        }

        #endregion

        #region Methods

        public override void Update(TimeSpan totalGameTime)
        {
            // Low-latency GC is turned on here and set back to `Interactive` at the end of `Draw`,
            // so the setting covers one frame's update and draw.
            if (Engine.LowLatencyGC)
            {
                System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.LowLatency;
            }
            // While the manager is switching modes before this mode has loaded, nothing is
            // updated.
            if (manager.SwitchingModes && !loaded)
            {
                return;
            }

            // A pending glitch-zone request is carried out once and then cleared.
            if (glitchZoning)
            {
                GlitchToDestination();
                glitchZoning = false;
            }

            // Worked example: hitstop 1 and global 1, then a final death (factor .4), then one
            // `TimeScalars` entry of .5, gives 1 × 1 × .4 × .5 = .2.
            timeScalar = Hitstop.TimeScalar * Engine.GlobalTimeScalar;
            if (Engine.Player != null && Engine.Player.Mobile != null
                && Engine.Player.Mobile is Imp && Engine.Player.Mobile.IsDying)
            {
                timeScalar *= CanRespawn ? .65f : .4f;
                // A zero `playerDeathTime` means no final death has been recorded yet, so this
                // runs on one frame only: it stamps the real time, picks a random 0.2–0.6 s delay
                // and closes menus.
                if (!CanRespawn && playerDeathTime == TimeSpan.Zero)
                {
                    playerDeathTime = Timing.RealTime;
                    deathCardDelay = TimeSpan.FromSeconds((new MersenneTwister().NextDouble() * .4) + .2);
                    CloseMenus(false);
                }
            }

            // The death card is created once, after the random delay, in real time;
            // `deathCardGenerated` stops it from being created again.
            if (playerDeathTime > TimeSpan.Zero && (Timing.RealTime >= playerDeathTime + deathCardDelay) && !deathCardGenerated)
            {
                deathCardGenerated = true;
                GenerateDeathCard();
            }

            foreach (KeyValuePair<string, float> p in timeScalars)
            {
                timeScalar *= p.Value;
            }

            // The mode-switch check is repeated after `base.Update`, so that if a switch began
            // during it the rest of the frame is skipped; the game time is also re-read from
            // `Timing`.
            base.Update(totalGameTime);
            totalGameTime = Timing.GameTime;
            if (manager.SwitchingModes && !loaded)
            {
                return;
            }

            // `delta` is the game time since the previous `Update`; `mover.Update` consumes it
            // below.
            TimeSpan delta = totalGameTime - lastTime;
            lastTime = totalGameTime;

            ActiveActions.Update(totalGameTime);

            #region Input

            // The mouse position is made relative to the viewport and, when scaled, rescaled to
            // base-target pixels; for example, x = 400 in a 1280-wide viewport over a 640-wide
            // base target becomes 200.
            MouseState m = Mouse.GetState().Flip();
            int x = m.X - Viewport.X;
            int y = m.Y - Viewport.Y;
            if (Scaled)
            {
                x = (int)(x * (float)BaseTarget.Width / Viewport.Width);
                y = (int)(y * (float)BaseTarget.Height / Viewport.Height);
            }

            mousePos = new Point(x, y);
            // Item shortcuts work only while the turn handler awaits player input with no
            // targeting, modal or prompt active.
            ItemShortcut.CanUseShortcuts = !Engine.PauseLogic && TurnHandler.PlayerInput && !gameOver && !targeting
                && !GUI.Modal && GUI.GetPrompt() == null;

            // The controls overlay appears only on floor 0, with no menu, conversation, game over
            // or death in progress and the overlay allowed. The null-level test comes before
            // `level.Floor` in the same expression, so `level.Floor` is never read on a null
            // level.
            if (InMenu || Conversation.IsActive || gameOver || level == null
                || level.Floor > 0 || ControlsOverlay.ForceHidden || !Engine.ShowControlOverlay
                || Tutorial.ReachedSecondFloor || !controlsOverlay.CanRotate || playerDeathTime > TimeSpan.Zero)
            {
                if (controlsOverlay.Visible)
                {
                    controlsOverlay.Hide();
                }
            }
            else
            {
                if (!controlsOverlay.Visible)
                {
                    controlsOverlay.Show();
                }
            }

            #region Mouse pointer handling

            // True when the millisecond part of real time is above 500, so animated pointers
            // switch frames every half second.
            bool toggleFrame = Timing.RealTime.Milliseconds % 1000 > 500;
            var cpointer = ((Manager)manager).CurrentPointer;

            // Hovering the minimap counts only when fast travel is possible, the map is not
            // maximized and no visible, non-click-through widget lies under the mouse.
            bool hoveringMM = CanFastTravel() && !miniMap.Maximized &&
                miniMap.GetScreenArea().Contains(Engine.GUI.Mouse.X, Engine.GUI.Mouse.Y) &&
                Engine.GUI.Widgets.Where(w => w.Visible && !w.ClickThrough && w.GetScreenArea().Contains(Engine.GUI.Mouse.X, Engine.GUI.Mouse.Y)).Count() == 0;

            MousePointer intended =
                hoveringMM ? (toggleFrame ? MousePointer.MoveB : MousePointer.MoveA)
                : MousePointer.Default;

            // With the overlay shown, the pointer alternates between `MoveA` and `MoveB`. It
            // replaces only the default pointer, the fast-travel frames or the opposite move
            // frame, so any other pointer is left in place.
            if (controlsOverlay.Visible && !hoveringMM)
            {
                if (toggleFrame && (cpointer == MousePointer.Default || cpointer == MousePointer.FastTravelA 
                    || cpointer == MousePointer.FastTravelB || cpointer == MousePointer.MoveA))
                {
                    ((Manager)manager).SetPointer(MousePointer.MoveB);
                }
                else if (!toggleFrame && (cpointer == MousePointer.Default || cpointer == MousePointer.FastTravelA 
                    || cpointer == MousePointer.FastTravelB || cpointer == MousePointer.MoveB))
                {
                    ((Manager)manager).SetPointer(MousePointer.MoveA);
                }
            }
            else if (cpointer == MousePointer.MoveA
                  || cpointer == MousePointer.MoveB
                  || cpointer == MousePointer.FastTravelA
                  || cpointer == MousePointer.FastTravelB
                  || cpointer == MousePointer.Default)
            {
                // Outside the overlay, only these five pointer kinds are replaced, and only when
                // they differ from the intended one.
                if (cpointer != intended)
                {
                    ((Manager)manager).SetPointer(intended);
                }
            }
            #endregion
            
            // When scaled, the GUI gets a mouse state moved to the rescaled coordinates instead of
            // the raw one.
            if (!Scaled)
            {
                GUI.Update(totalGameTime);
            }
            else
            {
                GUI.Update(totalGameTime, m.SetPosition(x, y));
            }

            if (!gameOver)
            {
                // The game is saved on every frame until game over.
                save.Save();

                // Leave targeting left-over.
                if (targeting && activeAbility != null && !activeAbility.Active)
                {
                    StopTargeting(true);
                }

                // Music follows the visibility of the turn display and the current floor.
                Engine.Music.Update(turnDisplay.Visible);
                Engine.Music.Floor = level.Floor;
            }

            if (TurnHandler != null && TurnHandler.PlayersTurn)
            {
                UpdateMenuButtons();
            }

            if (player != null && player.Mobile != null)
            {
                // Item labels are rebuilt each frame from the items around the player's mobile.
                itemLabelContainer.SetItems(level.GetItemsAround(player.Mobile, true));
                itemLabelContainer.SetClickable();
            }

            // `Step` reads `movePreview` to decide whether to compute and render a path.
            movePreview = movePreviewToggled;

            itemLabelContainer.Active = itemLabelsToggled && !traveling;
            menuButtons.ItemLabelsButton.Active = itemLabelContainer.Active;

            Conversation.Update();

            // The engine flag can pause keyboard input, but never during a conversation, so
            // dialogue still receives keys.
            inputHandler.Keyboard.Paused = Engine.KeyboardInputPaused && !Conversation.IsActive;
            inputHandler.Keyboard.HandleEvents(Timing.RealTime, cursor, IsActive);
            inputHandler.Mouse.HandleEvents(Timing.RealTime, cursor, IsActive, GUI.HasMouseFocus, mousePos);

            // Labels are sorted against the camera after their items and clickability were set
            // above.
            itemLabelContainer.Sort(render.Camera);

            // Only entities around the player's mobile are updated; inventory and equipment
            // follow, with empty slots skipped.
            foreach (IEntity e in level.GetEntitiesAround(player.Mobile))
            {
                e.Update(totalGameTime);
            }

            foreach (IItem i in player.Inventory)
            {
                if (i != null)
                {
                    i.Update(totalGameTime);
                }
            }

            foreach (IItem i in player.Equipment)
            {
                if (i != null)
                {
                    i.Update(totalGameTime);
                }
            }

            // On game over, any open menu hides the game-over text; otherwise the text is shown
            // unless the game was won.
            if (gameOver)
            {
                if (statusMenu.Visible || formsWindow.Visible || equipWindow.Visible || mainMenu.Visible
                    || Options.Menu.Visible || statisticsView.Visible)
                {
                    gameOverText.Hide();
                }
                else if (!beatTheGame)
                {
                    gameOverText.Show();
                }
            }

            Tutorial.Player = player;

            #endregion

            // The turn loop runs at least one tick, then keeps ticking until about 13 ms of real
            // time has passed or the handler pauses, awaits player input, the game ends or the
            // player dies. Unloading follows each tick, and the loop stops early when no actor is
            // current and the player is dead.
            if (!gameOver && !Conversation.IsActive && player.Mobile != null && !player.Mobile.IsDead)
            {
                Stopwatch s = new Stopwatch();
                s.Start();
                do
                {
                    TurnHandler.Tick(player.Mobile.Position, totalGameTime);
                    level.UnloadEntities();
                    if (TurnHandler.Current == null && player.Mobile.IsDead)
                    {
                        break;
                    }
                }
                while (!(s.Elapsed > TimeSpan.FromMilliseconds(13)) && !TurnHandler.Paused && !TurnHandler.PlayerInput && !gameOver && player.Mobile != null && !player.Mobile.IsDead);
            }

            #region Extra updating

            // The mover advances by game-time `delta`, so time scaling affects it.
            mover.Update(delta);

            UpdateTurnIcons();

            // While resting, the player passes once on each frame where input is awaited.
            if (resting)
            {
                if (TurnHandler.PlayerInput)
                {
                    player.Mobile.Pass();
                }
            }

            // Under immortality the health bar is drawn half-mixed with white.
            healthbar.Color = Engine.Immortality
                ? Color.White.Mix(Engine.Colors.Healthbar, .5f)
                : Engine.Colors.Healthbar;

            // A deferred request to hide the equip window is consumed here, on the next update.
            if (hideEquipWindow)
            {
                hideEquipWindow = false;

                if (equipWindow.Visible)
                {
                    ShowEquipWindow(false);
                }
            }

            // Static flag on `Mobile`, true only when the player's mobile currently has the Grim
            // buff.
            Mobile.Grim = Engine.Player != null && Engine.Player.Mobile != null
                && Engine.Player.Mobile.Buffs != null
                && Engine.Player.Mobile.Buffs.Contains(Entities.StatusEffects.Grim.BuffName);

            miniMap.MaximizedAlpha = Engine.MinimapOpacity;

            #endregion
        }

        /// <summary>
        /// After the base step, this does nothing while switching modes or after game over. It
        /// turns on path rendering only for move preview with mouse movement, and checks tutorial
        /// messages only when nothing is dying, no possession is running and the possess queue is
        /// null or empty.
        /// </summary>
        protected override void Step(TimeSpan totalGameTime)
        {
            base.Step(totalGameTime);
            if (manager.SwitchingModes && !loaded)
            {
                return;
            }

            if (gameOver)
            {
                return;
            }

            render.RenderPath = movePreview && Engine.MouseMovement;

            if (movePreview)
            {
                SetPath();
            }

            if (!Engine.HasDyingEntities && !possessing)
            {
                if (possessQueue == null || possessQueue.Count <= 0)
                {
                    Tutorial.CheckMessages();
                }
            }
        }

        protected override void Interpolate(float alpha)
        {
            base.Interpolate(alpha);
        }

        /// <summary>
        /// The manager's notifier is told about each saved screenshot after the base handling.
        /// </summary>
        protected override void OnScreenshotSaved(string screenshot)
        {
            base.OnScreenshotSaved(screenshot);
            ((Manager)manager).ScreenshotNotifier.ScreenshotSaved(screenshot);
        }

        public override void Draw(TimeSpan totalGameTime)
        {
            // The `Timing` game time is used here in place of the passed value.
            totalGameTime = Timing.GameTime;
            if (manager.SwitchingModes && !loaded)
            {
                GraphicsDevice.Clear(Color.Black);
                return;
            }

            // Gamma is pushed first, so it is the outermost target; it is created on first use or
            // after disposal.
            if (Engine.Gamma.Factor != 1)
            {
                if (GammaTarget == null || GammaTarget.IsDisposed)
                {
                    ((Manager)manager).CreateGammaTarget();
                }

                GraphicsDevice.SaveState();
                GraphicsDevice.SetRenderTarget(GammaTarget);
            }

            // The filter target is pushed next, inside gamma.
            if (FilterEnabled)
            {
                GraphicsDevice.SaveState();
                GraphicsDevice.SetRenderTarget(FilterTarget);
            }

            // The base target is pushed last; the world, GUI and conversation all draw into it.
            GraphicsDevice.SaveState();
            GraphicsDevice.SetRenderTarget(BaseTarget);

            render.SmoothShadows = ((Manager)manager).SmoothShadows;
            // Level color is used with no filter or with the sketch filter, but not with the retro
            // filter.
            render.UseLevelColor = !FilterEnabled || Filter == GraphicsFilter.Sketch;
            // The palette texture is bound to texture slot 1 before the renderer draws.
            GraphicsDevice.Textures[1] = Content.LoadTexture("textures\\palette").Texture;
            render.Draw(totalGameTime, mousePos, BaseTarget);

            GUI.Render();
            Conversation.Draw(spriteBatch);

            // Draw anything that isn't caught in GUI.Render.
            if (GUI.DragWidget != null)
            {
                // A dragged item is drawn at 0.8 opacity, lit, with its frame hidden and its item
                // shown. Frame, opacity and hidden flag are restored afterwards, and `Lit` is
                // cleared.
                if (GUI.DragWidget is ItemSlot && ((ItemSlot)GUI.DragWidget).Dragging && ((ItemSlot)GUI.DragWidget).Item != null)
                {
                    ItemSlot slot = (ItemSlot)GUI.DragWidget;

                    bool currentShowFrame = slot.ShowFrame;
                    slot.ShowFrame = false; // Don't draw it on top of the cursor.
                    float current = slot.Opacity;
                    slot.SetSlotOpacity(.8f);
                    bool hide = slot.HideItem;
                    slot.HideItem = false;
                    slot.Lit = true;

                    // Subtracting the slot's position and half its size puts the slot's center on
                    // the mouse; the clip rectangle covers the whole screen.
                    slot.RenderAll(spriteBatch, GUI.Mouse.X - slot.X - slot.Width / 2, GUI.Mouse.Y - slot.Y - slot.Height / 2, new Rectangle(0, 0, GUI.ScreenWidth, GUI.ScreenHeight));

                    slot.ShowFrame = currentShowFrame;
                    slot.SetSlotOpacity(current);
                    slot.Lit = false;
                    slot.HideItem = hide;
                }
            }

            // If the viewport is exactly twice the base target (640x360 to 1280x720), it is
            // upscaled directly; any other size, such as 1920x1080, is scaled to a texture and
            // stretched to the viewport.
            if (Scaled)
            {
                Scale2x.NearestNeighbor = !Engine.UseTBScale2x;

                GraphicsDevice.RestoreState();
                if (GraphicsDevice.Viewport.Bounds.Width == BaseTarget.Width * 2
                    && GraphicsDevice.Viewport.Bounds.Height == BaseTarget.Height * 2)
                {
                    GraphicsDevice.Clear(Color.Black);
                    GraphicsDevice.SetViewport(Viewport);
                    Scale2x.DrawScaled(BaseTarget);
                }
                else
                {
                    GraphicsDevice.SetViewport(Viewport);
                    Scale2x.ScaleToTexture(BaseTarget);
                    GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin();
                    spriteBatch.Draw(Scale2x.ScaledTexture, new Rectangle(0, 0, Viewport.Width, Viewport.Height), Color.White);
                    spriteBatch.End();
                }
            }
            else
            {
                // Unscaled, popping the base target and drawing it 1:1 at the origin puts it into
                // the filter target, the gamma target or the back buffer.
                GraphicsDevice.RestoreState();

                spriteBatch.Begin();
                spriteBatch.Draw(BaseTarget, Vector2.Zero, Color.White);
                spriteBatch.End();
            }

            // The filtered image goes into the gamma target or the back buffer, using the retro or
            // sketch filter.
            if (FilterEnabled)
            {
                GraphicsDevice.RestoreState();

                if (Filter == GraphicsFilter.Retro)
                {
                    Retro.Draw(FilterTarget);
                }
                else
                {
                    Sketch.DrawSketched(FilterTarget);
                }
            }

            // Gamma correction is the last pass, popped after the inner targets.
            if (Engine.Gamma.Factor != 1)
            {
                GraphicsDevice.RestoreState();
                Engine.Gamma.DrawCorrected(GammaTarget);
            }

            // Debug view: the lit/obscure target is drawn in the top-left corner, doubled when
            // narrower than 100 px, with point sampling.
            if (Engine.DebugStatics)
            {
                Rectangle scrap = render.LitObscureTarget.Width < 100
                    ? new Rectangle(0, 0, render.LitObscureTarget.Width * 2, render.LitObscureTarget.Height * 2)
                    : new Rectangle(0, 0, render.LitObscureTarget.Width, render.LitObscureTarget.Height);

                spriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
                spriteBatch.Draw(render.LitObscureTarget, scrap, Color.White);
                spriteBatch.End();
            }

            // A change in the global time scalar starts a two-second real-time window for the
            // label below.
            if (lastGlobalTimeScalar != Engine.GlobalTimeScalar)
            {
                lastGlobalTimeScalar = Engine.GlobalTimeScalar;
                globalTimeScalarChangedTime = Timing.RealTime;
            }

            if (Timing.RealTime - globalTimeScalarChangedTime < TimeSpan.FromSeconds(2) && globalTimeScalarChangedTime > TimeSpan.Zero && Engine.TimeControlsEnabled)
            {
                // The label is rounded to two decimals with midpoints away from zero, so .125
                // shows as 0.13, and is placed 5 px from the right edge.
                string str = "Time scale " + decimal.Round((decimal)Engine.GlobalTimeScalar, 2, MidpointRounding.AwayFromZero).ToStringInvariant();
                Vector2 m = fpsFont.MeasureString(str);
                spriteBatch.Begin();
                spriteBatch.DrawString(fpsFont, str, new Vector2(Viewport.Width - m.X - 5, 0), Color.White);
                spriteBatch.End();
            }

            // While a screenshot is being taken, the pointer is drawn onto the frame.
            if (screenshot)
            {
                ((Manager)manager).DrawPointer(spriteBatch);
            }

            base.Draw(totalGameTime);

            if (Engine.LowLatencyGC)
            {
                System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.Interactive;
            }
            // Called once per drawn frame, after the GC mode is restored.
            GCMonitor.Frame();
        }

        #endregion
    }
}
