/*
 * A text-only menu button that shows hover, focus and enabled state by fading its opacity and,
 * when shrinking is on, by easing its text size between 0.85 and 1 of the base point size. Each
 * state handler sets an opacity target and, for shrinking buttons, starts a new tween by recording
 * the current scale and the signed distance to the target. Update advances that tween, and Render
 * multiplies the base size by the resulting scale every frame. Focus, and the stayLit choice made
 * on disable, decide whether moving the mouse away or re-enabling dims the button.
 */
using System;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Time;
using Galsavel.Framework.Easing;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	public class MenuButton : ButtonWidget
	{
		public MenuButton(string Text, Font Font, float Size, int X = 0, int Y = 0, Sound clickSound = null, Sound mouseOverSound = null, bool fading = true, bool shrinking = false)
			: this("", Text, Font, Size, X, Y, clickSound, mouseOverSound, fading, shrinking)
		{
		}

		/// <summary>
		/// Shrinking buttons start at the small scale so the first hover grows them. Padding is
		/// zero and clipping enforcement is turned off.
		/// </summary>
		public MenuButton(string name, string text, Font font, float ptSize, int x, int y, Sound clickSound = null, Sound mouseOverSound = null, bool fading = true, bool shrinking = false)
			: base(name, text, font, ptSize, x, y, new Padding(0), false)
		{
			this.fading = fading;
			this.shrinking = shrinking;
			this.mouseOverSound = mouseOverSound;

			this.EnforceClipping = false;
			this.canFocus = true;

			if (clickSound != null)
				ClickSound = clickSound;

			if (fading)
			{
				FadeDuration = TimeSpan.FromSeconds(0.075);
				SetOpacity(highOpacity, false);
			}

            baseFontSize = ptSize;

            if (shrinking)
            {
                fontSize = baseFontSize * minScale;
                scale = minScale;
            }

            MinMouseOpacity = highOpacity;
		}

        /// <summary>
        /// Stores the new size as the unscaled base and reapplies the current scale, so a change
        /// made mid-tween keeps the same relative size; e.g. base 20 at scale 0.85 draws at 17.
        /// </summary>
        protected override void FontSizeChanged(float fromSize, float toSize)
        {
            baseFontSize = toSize;
            fontSize = baseFontSize * scale;
            base.FontSizeChanged(fromSize, toSize);
        }

		protected override void MouseOver(int x, int y)
		{
			if (fading)
				SetOpacity(1, true);

            if (shrinking)
            {
                SetDuration();
                fromScale = scale;
                // The tween stores a signed delta: growing from the resting 0.85 to 1 gives
                // scaleAlpha 0.15, which Update multiplies by the ease modifier. Starting from the
                // current scale lets an interrupted tween reverse smoothly.
                scaleAlpha = maxScale - fromScale;
            }

			// No hover sound plays while the game window is inactive or the button already has
			// focus.
			if (mouseOverSound != null && GuiManager.Game.IsActive && !HasFocus)
				mouseOverSound.Play();

			base.MouseOver(x, y);
		}

		protected override void MouseOut(int x, int y)
		{
			// A focused button stays lit and large when the mouse leaves; LostFocus dims it
			// instead.
			if (!HasFocus)
			{
				if (fading)
					SetOpacity(highOpacity, true);

                if (shrinking)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = minScale - fromScale;
                }
			}

			base.MouseOut(x, y);
		}

		/// <summary>
		/// Runs base.Disable first, then the private Disabled overload, which retargets the visuals
		/// and ends by calling the base Disabled hook.
		/// </summary>
		public void Disable(bool stayLit = true)
		{
			base.Disable();
			Disabled(stayLit);
		}

		private void Disabled(bool stayLit = true)
		{
			if (fading)
			{
				this.stayLit = stayLit;

				if (this.stayLit)
					SetOpacity(1, true);
				else
					SetOpacity(lowOpacity, true);
			}

            if (shrinking)
            {
                if (stayLit && scale != maxScale)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = maxScale - fromScale;
                }
                else if (!stayLit && scale != minScale)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = minScale - fromScale;
                }
            }

			base.Disabled();
		}

		/// <summary>
		/// Restores the look that matches where the mouse is now. With stayLit the button is
		/// already at full opacity and size, so only one the mouse has left needs dimming and
		/// shrinking; without stayLit only a hovered one needs brightening and growing.
		/// </summary>
		protected override void Enabled()
		{
			if (fading)
			{
				if (!isMouseOver)
					SetOpacity(highOpacity, true);
				else if (!stayLit && isMouseOver)
					SetOpacity(1, true);
			}
	
            if (shrinking)
            {
                if (!stayLit && isMouseOver && scale != maxScale)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = maxScale - fromScale;
                }
                else if (stayLit && !isMouseOver && scale != minScale)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = minScale - fromScale;
                }
            }

			base.Enabled();
		}

        /// <summary>
        /// Each call replaces any running tween with a new 0.15-second exponential ease, so the
        /// newest state change wins.
        /// </summary>
        private void SetDuration()
        {
            dur = new Duration(
                TimeSpan.FromSeconds(scaleSeconds),
                new ExponentialEase(2),
                null,
                null,
                null
            );
        }

		public override void SetFocus()
		{
			base.SetFocus();

			// Focus changes on a disabled button leave its disabled look in place.
			if (IsEnabled)
			{
				if (fading)
					SetOpacity(1, true);

                if (shrinking)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = maxScale - fromScale;
                }
			}
		}

		public override void LostFocus()
		{
			base.LostFocus();
	
			if (IsEnabled)
			{
				if (fading)
					SetOpacity(highOpacity, true);

                if (shrinking)
                {
                    SetDuration();
                    fromScale = scale;
                    scaleAlpha = minScale - fromScale;
                }
			}
		}

        /// <summary>
        /// Advances the tween by the time since lastTime and writes the eased scale. Once the
        /// duration reports it has ended the tween is dropped, and scale keeps its last value.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            now = currentTime;

            if (dur != null)
            {
                dur.AddTime(currentTime - lastTime);
                scale = fromScale + scaleAlpha * dur.Modifier;

                if (dur.Ended)
                    dur = null;
            }

            return base.Update(currentTime);
        }

        protected override void Render(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, int x, int y)
        {
            // Measuring at the scaled size and centering in the area makes the text grow and
            // shrink about the button's middle; e.g. area width 200 and text width 120 put the
            // text 40 pixels in.
            fontSize = baseFontSize * scale;
            float width = Font.CalcWidth(Text, fontSize, Bold, Italic, 0);
            float height = Font.GetLineSize(fontSize, Bold, Italic);

            Font.DrawString(
                batch,
                Text,
                fontSize,
                x + (windowArea.Width - width) / 2,
                y + (windowArea.Height - height) / 2,
                Microsoft.Xna.Framework.Color.White * Opacity,
                Bold,
                Italic
            );
        }

		public Sound MouseOverSound { get { return mouseOverSound; } set { mouseOverSound = value; } }
        /// <summary>
        /// Callers see the unscaled base size, not the tweened size used for drawing.
        /// </summary>
        public override float FontSize { get { return baseFontSize; } set {  base.FontSize = value; } }
        public float MinScale { get { return minScale; } }

		private bool stayLit;
		private Sound mouseOverSound;
		private bool fading;
        private bool shrinking;
		private const float highOpacity = 0.66f;
		private const float lowOpacity = 0.33f;

        private const float minScale = 0.85f;
        private const float maxScale = 1f;

        private float baseFontSize;

        private float scale = 1f;
        private double scaleSeconds = 0.15;
        private float fromScale;
        private float scaleAlpha;
        private Duration dur;

        private TimeSpan now = TimeSpan.Zero;
	}
}
