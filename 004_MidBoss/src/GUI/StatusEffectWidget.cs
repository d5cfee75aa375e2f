/*
 * Shows one status effect as a small icon over a tinted box, with a tooltip giving its name,
 * intensity, description and turns left. The constructor picks the icon and box textures once.
 * Update rebuilds the tooltip each cycle so the countdown stays current. Render tints the box by
 * whether the effect helps or harms, dims soul fatigue at intensity 1, and briefly switches to a
 * palette shader for palettized effects. In batched mode the widget skips its own batch begin and
 * end, so a parent drawing many icons can share one open batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework;

namespace MidBoss.GUI
{
    public class StatusEffectWidget : ImageWidget
    {
        private bool batched;
        private bool showBackground;
        private SourceTexture background;
        private Entities.StatusEffects.StatusEffect status;
        private static Effect _paletteEffect;
        /// <summary>
        /// Lazily creates one palette effect shared by every instance. It stays null, and is
        /// retried on the next access, until both the engine palette and the content manager exist.
        /// </summary>
        private static Effect paletteEffect
        {
            get
            {
                if (_paletteEffect != null) { return _paletteEffect; }

                if (Engine.Palette != null && Resources.Content != null)
                {
                    _paletteEffect = new PaletteEffect(Engine.Palette, Resources.Content, null);
                }

                return _paletteEffect;
            }
        }

        public StatusEffectWidget(Entities.StatusEffects.StatusEffect status,
            int x, int y, bool batched = false, bool showBackground = true) :
            this("", status, x, y, batched, showBackground)
        { }

        public StatusEffectWidget(string name, Entities.StatusEffects.StatusEffect status,
            int x, int y, bool batched = false, bool showBackground = true) :
            base(name, null, x, y)
        {
            this.EnforceClipping = false;
            this.batched = batched;
            this.showBackground = showBackground;
            // Falls back to the "status_unknown" icon when the effect names no image or the name
            // is not a loaded texture.
            this.Texture = (!status.Image.IsNullOrEmpty() && Resources.ContainsTexture(status.Image)) ?
                Resources.GetTexture(status.Image) : Resources.GetTexture("status_unknown");
            background = Resources.GetTexture("statusbox");
            // The widget takes the size of the "statusbox" background, whatever the icon's own
            // size.
            this.SetSize(background.Width, background.Height);
            this.status = status;
            this.FadeDuration = TimeSpan.FromSeconds(0.075f);
            this.ToolTip.Opacity = Engine.ToolTipOpacity;
            this.ToolTip.Color = Engine.Colors.ToolTipBackground;
        }

        protected virtual void UpdateToolTip()
        {
            // The intensity suffix appears only above 1, so intensity 3 yields the name followed
            // by " x3".
            ToolTip.Title = status.Name + (status.Intensity > 1 ? " x" + status.Intensity : "");
            string desc = status.Desc;
            string remaining = TurnsRemainingString();

            // Empty parts are dropped so the tooltip never starts or ends with a blank line. With
            // both empty, the text is cleared to null.
            if (desc.IsNullOrEmpty() && remaining.IsNullOrEmpty())
            {
                ToolTip.Text = null;
            }
            else if (desc.IsNullOrEmpty())
            {
                ToolTip.Text = remaining;
            }
            else if (remaining.IsNullOrEmpty())
            {
                ToolTip.Text = desc;
            }
            else
            {
                ToolTip.Text = desc + Environment.NewLine + remaining;
            }
        }

        protected int TurnsRemaining()
        {
            // One second of remaining time counts as one turn, rounded up, so 2.2 seconds reports
            // 3 turns.
            return Calc.Ceiling(status.Remaining.TotalSeconds);
        }

        protected string TurnsRemainingString()
        {
            int turns = TurnsRemaining();

            // Zero or negative turns produce an empty string, which UpdateToolTip treats as
            // absent.
            if (turns > 1) { return turns + " turns remaining"; }
            else if (turns == 1) { return "1 turn remaining"; }
            else return "";
        }

        protected override void BeginRender(SpriteBatch batch)
        {
            if (!batched) { base.BeginRender(batch); }
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Color = status.ImageColor;

            if (showBackground)
            {
                // Beneficial effects sit on a dark grey box and harmful ones on red.
                batch.Draw(background, new Vector2(x, y), status.Beneficial ? new Color(64, 64, 64) : Color.Red);
            }

            // Don't render soul fatigue at full opacity when its intensity is 1.
            if (status is Entities.StatusEffects.SoulFatigue)
            {
                // Opacity is set only when it differs, so the fade is not restarted every frame.
                // Intensities of 0 or below match neither branch and keep the current opacity.
                if (status.Intensity == 1 && this.Opacity != 0.33f)
                {
                    this.SetOpacity(0.33f, false);
                }
                else if (status.Intensity > 1 && this.Opacity != 1)
                {
                    this.SetOpacity(1, false);
                }
            }

            if (status.Palettized)
            {
                // Switching to the palette shader requires ending the current batch, because an
                // effect can only be attached at Begin.
                batch.End();
                batch.Begin(SpriteSortMode.Immediate, paletteEffect);
            }

            base.Render(batch, x, y);

            if (status.Palettized)
            {
                batch.End();
                // Restarts the batch with default settings so later draws continue without the
                // palette shader.
                batch.Begin();
            }
        }

        protected override void EndRender(SpriteBatch batch)
        {
            if (!batched) { base.EndRender(batch); }
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            // Rebuilding the tooltip before the base update keeps the turn count in step with the
            // effect's remaining time.
            UpdateToolTip();

            return base.Update(currentTime);
        }

        public Entities.StatusEffects.StatusEffect Status
        {
            get { return status; }
            // Replacing the status does not reload the icon or size, which were chosen in the
            // constructor from the original status.
            set { status = value; }
        }
    }
}
