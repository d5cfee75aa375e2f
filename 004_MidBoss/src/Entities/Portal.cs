/*
 * Draws a portal as a window onto a scrolling backdrop, and opens a dialog prompt when the player
 * interacts with it. Render draws the portal sprite, ends the caller's batch, and draws a
 * background and two cloud layers full-screen under a stencil test. It then clears the stencil and
 * restarts the batch with default stencil settings to draw a pulsing overlay. Render needs an
 * active SpriteBatch whose Tag holds the current DepthStencilState and Effect, and it leaves the
 * batch begun. Interact builds the prompt from the subclass, wires its accept and cancel events to
 * handlers that close it, then shows and positions it.
 */
using System;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Graphics;
using MidBoss.Steam;
using MidBoss.GUI;
using MidBoss.Graphics.Sprites;
using MidBoss.Convo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MidBoss.Entities
{
    /// <summary>
    /// Subclasses supply the three texture resource names and the prompt; the fields below tune how
    /// the backdrop is drawn.
    /// </summary>
    public abstract class Portal : StaticObject, IInteractible
    {
        /// <summary>
        /// Multiplies the colour of both cloud layers, so 0.5 draws them at half strength.
        /// </summary>
        protected float cloudOpacity = 0.5f;
        /// <summary>
        /// When true, the background colour is scaled by WaveF(GameTime, 1) * 0.4 + 0.6 each frame;
        /// when false, it is drawn at full white.
        /// </summary>
        protected bool fluctuateBackground = true;
        /// <summary>
        /// Clamped to 0..1 on each render. At 0 the backdrop is offset by the full camera position
        /// times its multiplier; at 1 it ignores the camera. For example, camera X 10 at strength
        /// 0.5 gives a background offset of round(lerp(-30, 0, 0.5)) = -15.
        /// </summary>
        protected float paralaxStrength = 1f;
        protected bool blocksMovement;

        public abstract string OverlayGraphicsResource { get; }
        public abstract string StaticGraphicsResource { get; }
        public abstract string CloudsGraphicsResource { get; }

        public abstract IPortalPrompt CreatePrompt();


        /// <summary>
        /// Portals block movement by default; subclasses can clear the field.
        /// </summary>
        public Portal(long? id = new long?())
            : base(id)
        {
            this.blocksMovement = true;
        }

        public override void Render(SpriteBatch batch, Vector2 position, Color color, bool occludes, float z, SpriteRot rot)
        {
            // Without the state tuple the caller's settings cannot be restored, so nothing is
            // drawn.
            var old = batch.Tag as Tuple<DepthStencilState, Effect>;
            if (old == null)
                return;

            var stencilState = old.Item1;
            var priorEffect = old.Item2;
            var device = batch.GraphicsDevice;

            // Centres the sprite horizontally on position and puts its bottom edge at position.Y.
            var graphicsRect = new Rectangle(
                ((int)position.X) - (Sprite.Portrait.Width / 2),
                ((int)position.Y) - this.sprite.Portrait.Height,
                Sprite.Portrait.Width,
                Sprite.Portrait.Height);

            batch.Draw(
                Sprite.Portrait,
                graphicsRect,
                null,
                Color.White,
                0f,
                Vector2.Zero,
                Sprite.Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                z);

            // Flushes the sprite with the caller's state before the batch restarts with the
            // stencil state.
            batch.End();
            if (!(priorEffect is ShadowShader))
            {
                // Only stencil values of 1 or more pass, since the reference 1 must be less than
                // or equal to the stored value. Depth is off so the full-screen quads are not
                // rejected by depth.
                var cutoff = new DepthStencilState();
                cutoff.CopyFrom(stencilState);
                cutoff.StencilEnable = true;
                cutoff.StencilFunction = CompareFunction.LessEqual;
                cutoff.StencilPass = StencilOperation.Keep;
                cutoff.ReferenceStencil = 1;
                cutoff.DepthBufferEnable = false;

                this.paralaxStrength = Calc.Clamp(this.paralaxStrength, 0f, 1f);
                var background_texture = Resources.GetTexture(StaticGraphicsResource).Texture;
                var cloud_texture = Resources.GetTexture(CloudsGraphicsResource).Texture;

                // Counts frames at 60 per second, so the cloud layers scroll one texel per frame.
                var backgroundCutOff = Calc.Floor(Timing.GameTime.TotalSeconds * 60);
                var cameraPos = Engine.Renderer.Camera.Transform(DisplayPosition, true);
                var CloudsParalaxMultiplyer = 8;
                var textureParalaxMultiplyer = 3;
                var background_offset = new Point(Calc.Round(Calc.Lerp(-cameraPos.X * textureParalaxMultiplyer, 0, paralaxStrength)),
                                                   Calc.Round(Calc.Lerp(-cameraPos.Y * textureParalaxMultiplyer, 0, paralaxStrength)));
                var cloud_offset = new Point(Calc.Round(Calc.Lerp(-cameraPos.X * CloudsParalaxMultiplyer, 0, paralaxStrength)),
                                             Calc.Round(Calc.Lerp(-cameraPos.Y * CloudsParalaxMultiplyer, 0, paralaxStrength)));

                batch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, cutoff, null, priorEffect);

                // With LinearWrap sampling, a source rectangle three times the texture size tiles
                // the texture three times across the viewport.
                batch.Draw(background_texture,
                    new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height),
                    new Rectangle(
                        Calc.Wrap(background_offset.X, background_texture.Width),
                        Calc.Wrap(background_offset.Y, background_texture.Height),
                        background_texture.Width * textureParalaxMultiplyer,
                        background_texture.Height * textureParalaxMultiplyer),
                    Color.White * (fluctuateBackground ? (Calc.WaveF(Timing.GameTime, 1f) * 0.4f + 0.6f) : 1f),
                    0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    z);

                batch.Draw(
                    cloud_texture,
                    new Rectangle(
                        0,
                        0,
                        device.Viewport.Width,
                        device.Viewport.Height),
                    new Rectangle(
                        Calc.Wrap(backgroundCutOff + cloud_offset.X, cloud_texture.Width),
                        Calc.Wrap(backgroundCutOff + cloud_offset.Y, cloud_texture.Height),
                        device.Viewport.Width * CloudsParalaxMultiplyer,
                        device.Viewport.Height * CloudsParalaxMultiplyer),
                    Color.White * this.cloudOpacity,
                    0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    z);

                // Scrolls opposite to the first layer and is shifted half a texture down, so the
                // two layers drift apart instead of overlapping.
                batch.Draw(
                    cloud_texture,
                    new Rectangle(
                        0,
                        0,
                        device.Viewport.Width,
                        device.Viewport.Height),
                    new Rectangle(
                        Calc.Wrap(-backgroundCutOff + cloud_offset.X, cloud_texture.Width),
                        Calc.Wrap(-backgroundCutOff + cloud_offset.Y, cloud_texture.Height) + cloud_texture.Height / 2,
                        device.Viewport.Width * CloudsParalaxMultiplyer,
                        device.Viewport.Height * CloudsParalaxMultiplyer),
                    Color.White * this.cloudOpacity,
                    0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    z);

                batch.End();
            }

            // Resets the stencil to 0 so the portal mask does not limit anything drawn later.
            device.Clear(ClearOptions.Stencil, Color.Transparent, 0f, 0);

            //copy in our main stencil state
            var bound = stencilState; // bound to the device, MonoGame's can't change: into a new one
            stencilState = new DepthStencilState();
            stencilState.CopyFrom(bound);
            // Keeps the caller's depth settings but restores default stencil behaviour.
            stencilState.CopyStencilFrom(DepthStencilState.Default);

            //restart - no need to re-set other necessary data, we should still be
            //the same except for these
            batch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, stencilState, null, priorEffect);
            // The overlay alpha pulses with the same formula as the fluctuating background.
            batch.Draw(
                Resources.GetTexture(OverlayGraphicsResource),
                graphicsRect,
                null,
                Color.White * (Calc.WaveF(Timing.GameTime, 1f) * 0.4f + 0.6f),
                0f,
                Vector2.Zero,
                Sprite.Mirrored ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                z);
        }

        public virtual void Interact()
        {
            // A prompt that is not a Widget is dropped before its events are hooked.
            var prompt = this.CreatePrompt();
            var widget = prompt as Widget;

            if (widget == null)
                return;

            prompt.OnAccept += OnAccept;
            prompt.OnCancel += OnCancel;

            Engine.GUI.Add(widget);
            widget.ShowDialog();

            // Positioned after ShowDialog, centred horizontally and a quarter of the way down. For
            // a 1280x720 screen and a 400x200 widget this is (440, 130).
            widget.SetPosition(
                (widget.GuiManager.ScreenWidth - widget.Width) / 2,
                (widget.GuiManager.ScreenHeight - widget.Height) / 4);
        }

        /// <summary>
        /// Closes the prompt; overrides can add behaviour for a declined prompt.
        /// </summary>
        protected virtual void OnCancel(Widget source)
        {
            source.Close();
        }

        /// <summary>
        /// Closes the prompt; overrides can act on acceptance.
        /// </summary>
        protected virtual void OnAccept(Widget source)
        {
            source.Close();
        }

        public bool CanInteract
        {
            get { return true; }
        }

        public override bool BlocksMovement
        {
            get { return blocksMovement; }
        }
    }
}
