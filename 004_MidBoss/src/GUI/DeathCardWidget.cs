/*
 * Shows a card image that eases between a full rectangle and a smaller one. It shrinks to
 * smallArea when the mouse leaves its screen area and grows back to fullArea when the mouse moves
 * over it, unless SizeLocked is set. Shrink and Grow each cancel any running Duration, record the
 * current WindowArea as fromArea and schedule a new eased Duration. That Duration's callbacks
 * drive ResizeCard, which raises OnResizeCard on each step. Rendering can first pass the texture
 * through a mask shader into a render target shared by every instance, then draw a glow before the
 * normal image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Time;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using MidBoss.Graphics;

namespace MidBoss.GUI
{
    public class DeathCardWidget : ImageWidget
    {
        public const double AspectRatio = 0.8003952569169961;

        Duration sizeDur;
        bool shrinking;
        /// <summary>
        /// When true, Update and mouse moves leave the size alone, so the card keeps whatever size
        /// it has.
        /// </summary>
        public bool SizeLocked;
        /// <summary>
        /// Target for growing, taken from WindowArea at construction, so the card's starting
        /// rectangle is its full size.
        /// </summary>
        Rectangle fullArea;
        Rectangle smallArea;
        /// <summary>
        /// Start of the running animation, set to the current WindowArea when Shrink or Grow
        /// begins, so an interrupted animation continues from where it stopped instead of jumping.
        /// </summary>
        Rectangle fromArea;
        TimeSpan sizeTime = TimeSpan.FromSeconds(0.65);
        /// <summary>
        /// Last coordinates seen by the move handler; starting both at Int32.MinValue keeps the
        /// first real move from being ignored.
        /// </summary>
        int lastMouseX, lastMouseY;

        public event Action<DeathCardWidget> OnResizeCard;

        public bool Glow { get; set; }
        public float GlowOpacity { get; set; }
        public TimeSpan SizeTime { get { return sizeTime; } set { sizeTime = value; } }
        public int GlowSize { get; set; }

        public DeathCardWidget(SourceTexture texture, int x, int y, int width, int height, Rectangle smallArea)
            : this(null, texture, x, y, width, height, smallArea)
        {
        }

        public DeathCardWidget(string name, SourceTexture texture, int x, int y, int width, int height, Rectangle smallArea)
            : base(name, texture, x, y, width, height)
        {
            EnforceClipping = false;
            this.fullArea = WindowArea;
            this.smallArea = smallArea;
            OnMouseMove += new MouseMoveEventHandler(DeathCardWidget_OnMouseMove);
            OnMouseOut += new MouseOutEventHandler(DeathCardWidget_OnMouseOut);
            lastMouseX = lastMouseY = Int32.MinValue;

            Glow = true;
            GlowOpacity = 1;
            GlowSize = 50;
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            // A locked card skips the hover test entirely, so it neither shrinks nor grows by
            // itself.
            if (SizeLocked) return base.Update(currentTime);

            var t = GetScreenArea();

            var m = Engine.GUI.Mouse;
            // Shrink is called on every update while the pointer is outside, but it only starts an
            // animation once because it checks the shrinking flag first.
            if (!t.Contains(new Point(m.X, Engine.GUI.Mouse.Y)))
            {
                Shrink();
            }

            var result = base.Update(currentTime);

            return result;
        }

        public void Shrink()
        {
            if (!shrinking)
            {
                shrinking = true;
                // Removing the old Duration stops a half-finished grow from competing with the new
                // shrink over the card's size.
                if (sizeDur != null) Timing.Remove(sizeDur);
                // The first callback resizes by the eased Modifier while the Duration runs; the
                // second snaps to the exact small rectangle and clears sizeDur, so SizeAlpha then
                // reports 1.
                sizeDur = new Duration(sizeTime, new SineEase(Galsavel.Framework.Easing.EaseMode.Out),
                    null, 
                    d => ResizeCard(d.Modifier, true),
                    d => { ResizeCard(1, true); sizeDur = null; });
                fromArea = WindowArea;
                Timing.Add(sizeDur);

                if (OnResizeCard != null) OnResizeCard(this);
            }
        }

        public void Grow()
        {
            // Mirror of Shrink: it acts only while shrinking, so repeated moves over the card
            // start the grow just once.
            if (shrinking)
            {
                shrinking = false;
                if(sizeDur != null) Timing.Remove(sizeDur);
                sizeDur = new Duration(sizeTime, new SineEase(Galsavel.Framework.Easing.EaseMode.Out),
                    null,
                    d => ResizeCard(d.Modifier, false),
                    d => { ResizeCard(1, false); sizeDur = null; });
                fromArea = WindowArea;
                Timing.Add(sizeDur);

                if (OnResizeCard != null) OnResizeCard(this);
            }
        }

        void DeathCardWidget_OnMouseOut(Widget source, int x, int y)
        {
        }

        void DeathCardWidget_OnMouseMove(Widget source, int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
        {
            if(lastMouseX == x || lastMouseY == y) return;

            lastMouseX = x;
            lastMouseY = y;

            if(SizeLocked) return;

            if (isMouseOver)
            {
                Grow();
            }
        }

        /// <summary>
        /// Interpolates X, Y, Width and Height from fromArea toward the chosen target and rounds
        /// each; for example fromArea.X 100, smallArea.X 300 and alpha 0.5 give X 200, and alpha 1
        /// lands exactly on the target.
        /// </summary>
        public void ResizeCard(float alpha, bool shrink)
        {
            var area = shrink ? smallArea : fullArea;

            this.SetPosition(
                Calc.Round(Calc.Lerp(fromArea.X, area.X, alpha)),
                Calc.Round(Calc.Lerp(fromArea.Y, area.Y, alpha))
                    );
            this.SetSize(
                Calc.Round(Calc.Lerp(fromArea.Width, area.Width, alpha)),
                Calc.Round(Calc.Lerp(fromArea.Height, area.Height, alpha))
                    );

            if (OnResizeCard != null) OnResizeCard(this);
        }

        /// <summary>
        /// Restarts the batch in immediate mode with anisotropic wrap sampling; Render calls this
        /// to resume drawing after ending the batch for the mask or glow passes.
        /// </summary>
        protected override void BeginRender(SpriteBatch batch)
        {
            batch.Begin(SpriteSortMode.Immediate, null, SamplerState.AnisotropicWrap, null, null);
        }

        /// <summary>
        /// Shared by all cards: it is created at the size of the texture being drawn when none
        /// exists and is reused until DisposeTarget clears it.
        /// </summary>
        static RenderTarget2D maskedCardTarget;
        static SourceTexture maskedCard;
        static Galsavel.Framework.Xna.Effect2D maskEffect;

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            var gfx = batch.GraphicsDevice;

            if (Dogeared)
            {
                // The target is rebuilt if it is missing or disposed, and maskedCard is rebuilt
                // with it so that it wraps the new target.
                if (maskedCardTarget == null || maskedCardTarget.IsDisposed == true)
                {
                    maskedCardTarget = new RenderTarget2D(gfx, Texture.Width, Texture.Height);
                    maskedCard = new SourceTexture(maskedCardTarget);
                }
                if (maskEffect == null) maskEffect = Resources.Content.LoadEffect2D(Path.Combine("shaders", "cardmask"));
            }

            var oldSourceTexture = Texture;
            // The outer batch must end before the render target changes. The texture is drawn
            // through the mask effect into maskedCardTarget, then the batch resumes and Texture is
            // swapped to the masked copy for the rest of this call.
            if (Dogeared)
            {
                batch.End();

                using (gfx.ChangeState())
                {
                    gfx.SetRenderTarget(maskedCardTarget);
                    gfx.Clear(Color.Transparent);
                    batch.Begin(SpriteSortMode.Immediate, maskEffect);
                    batch.Draw(Texture, Vector2.Zero, Color.White);
                    batch.End();
                }

                BeginRender(batch);
                this.Texture = maskedCard;
            }

            float alpha = 0;

            if (Glow && GlowOpacity > 0)
            {
                batch.End();

                // Effective opacity combines the widget's Opacity with the tint's alpha channel;
                // for example Opacity 0.5 with Color.A 255 gives 0.5.
                alpha = Opacity * (Color.A / 255f);
                Plasma.Draw(Texture, new Rectangle(x, y, Width, Height), Color.White * alpha, alpha * GlowOpacity, GlowSize,
                    alpha);

                BeginRender(batch);
            }

            // With Glow on, the ordinary image is drawn only at full effective opacity; below
            // that, base.Render is skipped.
            if (Glow)
            {
                alpha = Opacity * (Color.A / 255f);
                if (alpha >= 1)
                {
                    base.Render(batch, x, y);
                }
            }
            else
            {
                base.Render(batch, x, y);
            }

            // Restores the caller's texture, so the swap to maskedCard lasts only for this draw.
            if (Dogeared)
            {
                this.Texture = oldSourceTexture;
            }
        }

        /// <summary>
        /// Setting this only changes the flag and starts no animation, but it decides whether the
        /// next Shrink or Grow call acts.
        /// </summary>
        public bool Shrinking
        {
            get
            {
                return shrinking;
            }

            set
            {
                shrinking = value;
            }
        }

        /// <summary>
        /// Eased progress of the running size animation, or 1 when none is running.
        /// </summary>
        public float SizeAlpha
        {
            get
            {
                return sizeDur == null ? 1 : sizeDur.Modifier;
            }
        }

        public Rectangle FullArea
        {
            get
            {
                return fullArea;
            }

            set
            {
                fullArea = value;
            }
        }

        public Rectangle SmallArea
        {
            get
            {
                return smallArea;
            }

            set
            {
                smallArea = value;
            }
        }

        public bool Dogeared { get; set; }

        /// <summary>
        /// Releases the shared mask target and sets it to null so the next dogeared Render builds a
        /// new one; exceptions from Dispose are swallowed.
        /// </summary>
        public static void DisposeTarget()
        {
            if (maskedCardTarget != null)
            {
                try
                {
                    maskedCardTarget.Dispose();
                }
                catch
                {
                }

                maskedCardTarget = null;
            }
        }
    }
}
