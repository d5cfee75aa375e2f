/*
 * Shows a MidOS desktop widget and, once started, runs the classic game inside this widget in its
 * place. Start stops and locks the music, installs a fresh provider and then builds the game. Each
 * Render turns keyboard changes into events, runs one game step and draws the game's screen
 * surface stretched to the widget. When a step reports the game has ended, Render disposes the
 * provider, clears the game, unlocks the music and hands control back to MidOS. Update keeps MidOS
 * focused and closes the container once MidOS has stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using MidBoss;
using MidBoss.MBClassic;
using MidBossClassic;
using MidBoss.Steam;
using System.Security;

namespace MidBoss.GUI
{
    public class MBClassicContainer : Widget
    {
        private MidBossClassic.Game game;
        private MBCGameProvider provider;
        private KeyboardState lastState;
        private List<MBClassicEvent> events = new List<MBClassicEvent>();
        private Texture2D _pixel;
        private bool gameWasRunning;

        private MidOS os;

        public MBClassicContainer(Rectangle area)
            : base(area)
        {
            EnforceClipping = false;
            // MidOS gets the full widget size and boots as soon as the container exists, so the
            // desktop is ready before any game starts.
            os = new MidOS(area.Width, area.Height);
            AddChild(os);

            os.BootSequence();
            OnUnload += (source) =>
            {
                // Unloading always resumes engine keyboard input, whatever state the container
                // left it in.
                Engine.KeyboardInputPaused = false;
            };
        }

        public void Start(bool godMode)
        {
            Engine.Music.StopAll();
            // The music stays locked until Render sees the game end.
            Engine.Music.Locked = true;

            StartMBClassic(godMode);
        }

        private void StartMBClassic(bool godMode)
        {
            Engine.Steam.Stats.Unlock(MidBoss.Steam.MidBossSteam.Achievements[MidBoss.Steam.AchievementType.ACH_FLOPPY_DISK]);

            //Load the classic font.
            Galsavel.Framework.Xna.Fonts.Font font = Resources.GetFont("MidBoss Classic");
            provider = new MBCGameProvider(GuiManager.Game.Services, GuiManager.GraphicsDevice, font);

            // The provider is installed before the game is constructed, and a new one is made on
            // every start because Render disposes it when a game ends.
            MidBossClassic.Game.InitProvider(provider);
            MidBossClassic.Cfg.Config.AllowWindowResizing = false;
            
            game = new MidBossClassic.Game();

            // GodMode is a static flag that is only ever set to true here, so passing false does
            // not clear a true value left by an earlier start.
            if (godMode)
                MidBossClassic.Game.GodMode = true;
        }

        public void Stop()
        {
            Engine.Music.StopAll();
        }

        /// <summary>
        /// Turns two keyboard snapshots into edge events: keys held now but not last time become
        /// KeyDown, and keys held last time but not now become KeyUp. On the first call lastState
        /// is still the default snapshot with no keys down, so every held key reports as a KeyDown.
        /// </summary>
        private void GetEvents()
        {
            KeyboardState state = Keyboard.GetState();

            events.Clear();

            //Get down events.
            Keys[] keys = state.GetPressedKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                Keys key = keys[i];
                if (lastState.IsKeyUp(key))
                {
                    events.Add(new MBClassicEvent(MBClassicEvent.EventType.KeyDown) { Key = (int)key });
                }
            }

            //Get up events.
            keys = lastState.GetPressedKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                Keys key = keys[i];
                if (state.IsKeyUp(key))
                {
                    events.Add(new MBClassicEvent(MBClassicEvent.EventType.KeyUp) { Key = (int)key });
                }
            }

            // Saving the snapshot makes the next call compare against this frame, so each press or
            // release is reported exactly once.
            lastState = state;
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (os.Visible)
            {
                if (!os.HasFocus)
                {
                    os.SetFocus();
                }
            }

            if (os.Stopped)
            {
                this.Close();
            }

            return base.Update(currentTime);
        }

        protected override void BeginRender(SpriteBatch batch)
        {
            Graphics.Plasma.Draw(GetScreenArea(), Opacity);

            if (game == null)
                base.BeginRender(batch);
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Recorded before the game can end this frame, so EndRender skips the base call
            // whenever BeginRender skipped it.
            gameWasRunning = game != null;

            if (game != null)
            {
                GetEvents();

                bool running;
                using (GuiManager.GraphicsDevice.ChangeState())
                {
                    running = game.Run(events);
                }

                MBCDisplay d = (MBCDisplay)provider.Display;
                MBCSurface s = d.Screen;

                SamplerState samplerState;

                // Point sampling is used only for a whole-number upscale on both axes. A 320x200
                // surface in a 640x400 widget gives 2.0 and 2.0, so it is drawn crisp; in an
                // 800x400 widget the width ratio is 2.5, so linear filtering is used.
                if ((((double)Width / (double)s.Width) % 1) == 0 && (((double)Height / (double)s.Height) % 1) == 0 && s.Width <= Width && s.Height <= Height)
                {
                    samplerState = SamplerState.PointClamp;
                }
                else
                {
                    samplerState = SamplerState.LinearClamp;
                }

                batch.Begin(SpriteSortMode.Deferred, null, samplerState, null, null);
                batch.Draw((Texture2D)s,
                    new Rectangle(x, y, Width, Height),
                    Color.White);
                batch.End();

                ((MBCFontProvider)provider.Font).CleanUpSurfaces();

                // A false result from Run means the game has ended, so its resources are released
                // and MidOS takes over drawing from the next frame.
                if (running == false)
                {
                    provider.Dispose();
                    game = null;
                    Engine.Music.Locked = false;
                
                    os.ExitedGame();
                }
            }
            else
            {
                base.Render(batch, x, y);
            }
        }

        protected override void EndRender(SpriteBatch batch)
        {
            if (!gameWasRunning)
                base.EndRender(batch);
        }

        public Texture2D Pixel
        {
            get
            {
                // Created on first use and reused on every later access.
                if (_pixel == null)
                {
                    _pixel = new Texture2D(GuiManager.GraphicsDevice, 1, 1);
                    _pixel.SetData(new Color[] { Color.White });
                }

                return _pixel;
            }
        }
    }
}
