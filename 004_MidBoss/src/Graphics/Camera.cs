using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.GameModes;
using MidBoss.PC;

namespace MidBoss.Graphics
{
    /// <summary>
    /// The view onto the level: follows the player's mobile, moves smoothly to other spots,
    /// shakes, and turns tile coordinates into screen pixels and back.
    /// </summary>
    public class Camera
    {
        private static readonly TimeSpan defaultShakePeriod = TimeSpan.FromSeconds(0.05);
        private static readonly TimeSpan defaultShakeDuration = TimeSpan.FromSeconds(0.5);

        private GameMode parent;
        private int tileWidth;
        private int tileHeight;

        private Vector2 view;
        private Func<Vector2?> focus;
        private Vector2 lerpFrom;
        private TimeSpan lerpTime;
        private TimeSpan lerpDuration;
        private EasingFormula lerpEase = new QuadraticEase(EaseMode.InOut);

        private Shake shaker;
        private TimeSpan? lastTime;

        private Point mouseTarget;
        private bool mouseHasTarget;

        public Camera(GameMode parent, int tileWidth, int tileHeight)
        {
            this.parent = parent;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            focus = PlayerPosition;
            shaker = new Shake(0, defaultShakePeriod, TimeSpan.Zero, null);
        }

        /// <summary>
        /// Moves the camera along and finds the tile under the mouse.
        /// </summary>
        public void Update()
        {
            TimeSpan now = Timing.RealTime;
            TimeSpan elapsed = lastTime.HasValue ? now - lastTime.Value : TimeSpan.Zero;
            lastTime = now;

            Vector2? target = focus();

            if (Lerping)
            {
                lerpTime += elapsed;
                float amount = (float)Calc.Clamp(lerpTime.Divide(lerpDuration), 0, 1);

                if (target.HasValue)
                {
                    view = Vector2.Lerp(lerpFrom, target.Value, lerpEase.EaseF(amount));
                }
            }
            else if (target.HasValue)
            {
                view = target.Value;
            }

            shaker.Update(elapsed);

            var game = parent as MainGame;
            Level level = ViewTarget != null && ViewTarget.Mobile != null ? ViewTarget.Mobile.World : null;

            if (game != null && level != null)
            {
                Vector2 world = Unproject(game.MousePos);
                mouseTarget = new Point(Calc.Floor(world.X), Calc.Floor(world.Y));
                mouseHasTarget = mouseTarget.X >= 0 && mouseTarget.Y >= 0 && mouseTarget.X < level.TileWidth && mouseTarget.Y < level.TileHeight
                    && level[mouseTarget.X, mouseTarget.Y].Explored;
            }
            else
            {
                mouseHasTarget = false;
            }
        }

        #region Transforms

        /// <summary>
        /// Turns a position in tiles into a pixel position on the game's screen.
        /// </summary>
        public Vector2 Transform(Vector2 position)
        {
            return Transform(position, false);
        }

        /// <summary>
        /// Turns a position in tiles into a pixel position on the game's screen, or on the GUI's when gui is true.
        /// </summary>
        public Vector2 Transform(Vector2 position, bool gui)
        {
            if (gui && parent.GUI != null)
            {
                return Transform(position, parent.GUI.ScreenWidth, parent.GUI.ScreenHeight, true);
            }

            return Transform(position, ScreenWidth, ScreenHeight, gui);
        }

        /// <summary>
        /// Turns a position in tiles into a pixel position on a screen of the given size.
        /// </summary>
        public Vector2 Transform(Vector2 position, int width, int height)
        {
            return Transform(position, width, height, false);
        }

        /// <summary>
        /// Turns a position in tiles into a pixel position on a screen of the given size; with gui,
        /// the distance from the screen's center is scaled from the game's screen up to the GUI's.
        /// </summary>
        public Vector2 Transform(Vector2 position, int width, int height, bool gui)
        {
            Vector2 offset = ToPixels(position) - ViewPixels;

            if (gui)
            {
                offset *= GuiScale;
            }

            return offset + new Vector2(width / 2, height / 2);
        }

        /// <summary>
        /// Turns a pixel position on the game's screen into a position in tiles.
        /// </summary>
        public Vector2 Unproject(Point screen)
        {
            Vector2 pixels = new Vector2(screen.X - ScreenWidth / 2, screen.Y - ScreenHeight / 2) + ViewPixels;
            return new Vector2(pixels.X / tileWidth + pixels.Y / tileHeight, pixels.Y / tileHeight - pixels.X / tileWidth);
        }

        private Vector2 ToPixels(Vector2 position)
        {
            return new Vector2((position.X - position.Y) * tileWidth / 2f, (position.X + position.Y) * tileHeight / 2f);
        }

        /// <summary>
        /// The view's pixel position, rounded as the renderer rounds it.
        /// </summary>
        private Vector2 ViewPixels
        {
            get
            {
                Vector2 pixels = ToPixels(Position);
                return new Vector2(Calc.Round(pixels.X), Calc.Round(pixels.Y));
            }
        }

        private float GuiScale
        {
            get
            {
                var game = parent as MainGame;

                if (game == null || !game.Scaled || game.Width == 0)
                {
                    return 1f;
                }

                return (float)parent.Viewport.Width / game.Width;
            }
        }

        private int ScreenWidth
        {
            get
            {
                var game = parent as MainGame;
                return game != null ? game.Width : parent.Viewport.Width;
            }
        }

        private int ScreenHeight
        {
            get
            {
                var game = parent as MainGame;
                return game != null ? game.Height : parent.Viewport.Height;
            }
        }

        #endregion

        #region Movement

        /// <summary>
        /// Moves the camera to a position in tiles over the given seconds, and keeps it there.
        /// </summary>
        public void Lerp(Vector2 position, double time)
        {
            StartLerp(() => position, time);
        }

        /// <summary>
        /// Moves the camera to an entity over the given seconds, and keeps it on the entity.
        /// </summary>
        public void Lerp(IEntity entity, double time)
        {
            Lerp(time, entity);
        }

        /// <summary>
        /// Moves the camera to the middle of the given entities over the given seconds, and keeps it there.
        /// </summary>
        public void Lerp(double time, params IEntity[] entities)
        {
            StartLerp(() => new Vector2(entities.Average(e => e.DisplayPosition.X), entities.Average(e => e.DisplayPosition.Y)), time);
        }

        /// <summary>
        /// Moves the camera back to the player over the given seconds, after which it follows the player again.
        /// </summary>
        public void LerpToPlayer(double time)
        {
            StartLerp(PlayerPosition, time);
        }

        private void StartLerp(Func<Vector2?> to, double time)
        {
            lerpFrom = view;
            focus = to;
            lerpTime = TimeSpan.Zero;
            lerpDuration = TimeSpan.FromSeconds(Math.Max(time, 0));

            if (lerpDuration == TimeSpan.Zero)
            {
                Vector2? target = to();

                if (target.HasValue)
                {
                    view = target.Value;
                }
            }
        }

        private Vector2? PlayerPosition()
        {
            if (ViewTarget == null || ViewTarget.Mobile == null)
            {
                return null;
            }

            return ViewTarget.Mobile.DisplayPosition;
        }

        #endregion

        #region Shaking

        /// <summary>
        /// Shakes the screen for a short while. One amount is a quarter of a tile's height.
        /// </summary>
        public void Shake(float amount, bool persist = false, EasingFormula easing = null, TimeSpan? period = null, bool roundValue = false)
        {
            Shake(amount, defaultShakeDuration, persist, easing, false, period, roundValue);
        }

        /// <summary>
        /// Shakes the screen. One amount is a quarter of a tile's height.
        /// </summary>
        /// <param name="persist">Whether the shake keeps its strength until it ends.</param>
        /// <param name="easing">How the screen moves between two points of the shake.</param>
        /// <param name="flipAxis">Whether the screen swings back and forth instead of to random points.</param>
        /// <param name="period">How long the screen takes to move from one point to the next.</param>
        /// <param name="roundValue">Whether the screen moves by whole pixels.</param>
        /// <param name="fade">Whether the strength follows ease over the duration.</param>
        /// <param name="ease">How the strength changes when fading; linear when null.</param>
        /// <param name="fadeOut">When fading, whether the strength goes from full to none rather than from none to full.</param>
        public void Shake(float amount, TimeSpan duration, bool persist = false, EasingFormula easing = null, bool flipAxis = false,
            TimeSpan? period = null, bool roundValue = false, bool fade = false, EasingFormula ease = null, bool fadeOut = false)
        {
            shaker = new Shake(amount * Engine.ScreenShakeScalar * tileHeight / 4f, period ?? defaultShakePeriod, duration, easing)
            {
                Persist = persist && !fade,
                Reversed = fade && !fadeOut,
                Envelope = fade ? ease : null,
                FlipAxis = flipAxis,
                RoundValue = roundValue
            };
        }

        /// <summary>The current screen shake.</summary>
        public Shake Shaker
        {
            get { return shaker; }
        }

        #endregion

        /// <summary>The player whose mobile the camera follows.</summary>
        public Player ViewTarget { get; set; }

        /// <summary>Whether the camera is moving to a new spot.</summary>
        public bool Lerping
        {
            get { return lerpTime < lerpDuration; }
        }

        /// <summary>The center of the view in tiles, shake left out.</summary>
        public Vector2 ViewVector
        {
            get { return view; }
        }

        /// <summary>The center of the view in tiles, shaken.</summary>
        public Vector2 Position
        {
            get
            {
                Vector2 shake = shaker.Vector;
                return view + new Vector2(shake.X / tileWidth + shake.Y / tileHeight, shake.Y / tileHeight - shake.X / tileWidth);
            }
        }

        /// <summary>The tile the view is on: the followed mobile's, else the one under the view's center.</summary>
        public Point LogicPosition
        {
            get
            {
                if (ViewTarget != null && ViewTarget.Mobile != null)
                {
                    return ViewTarget.Mobile.Position;
                }

                return new Point(Calc.Floor(view.X), Calc.Floor(view.Y));
            }
        }

        /// <summary>Whether the mouse is over an explored tile of the level.</summary>
        public bool MouseHasTarget
        {
            get { return mouseHasTarget; }
        }

        /// <summary>The tile under the mouse.</summary>
        public Point MouseTarget
        {
            get { return mouseTarget; }
        }

        public int MouseTargetX
        {
            get { return mouseTarget.X; }
        }

        public int MouseTargetY
        {
            get { return mouseTarget.Y; }
        }
    }
}
