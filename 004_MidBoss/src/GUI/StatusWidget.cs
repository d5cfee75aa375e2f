/*
 * Draws the player's status cluster: a portrait ringed by two arc-shaped experience bars, level
 * and form labels to its right, a star or lock badge on the portrait, and a lives counter when the
 * player can respawn. The constructor lays out the children once. Update then reads the Target
 * player every tick, turns character and form experience into arc angles and sprite-sheet cells,
 * and refreshes the labels and badge. MouseMove picks a tooltip from the cursor's distance to the
 * bars' centre or from the labels, and Render draws the lives line after the children. With no
 * target, every shown value falls back to placeholders.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using MidBoss.Entities;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Point = Microsoft.Xna.Framework.Point;

namespace MidBoss.GUI
{
    public class StatusWidget : Widget
    {
        /// <summary>
        /// Marks which part of the widget the current tooltip belongs to. MouseMove compares it
        /// with the newly hovered part, so ResetToolTip runs only when the cursor crosses from one
        /// part to another, not on every move.
        /// </summary>
        private enum ToolTipRegion
        {
            None,
            Exp,
            FormExp
        }

        private Portrait portrait;

        private Galsavel.Framework.Xna.GUI.Widgets.Label formLabel;
        private Galsavel.Framework.Xna.GUI.Widgets.Label levelLabel;
        private ExpBar playExpBar;
        private ExpBar formExpBar;

        /// <summary>
        /// One sheet cut into five columns and two rows: the top row holds the character-experience
        /// bar images and the bottom row the form-experience images. Update picks a column by how
        /// full each bar is.
        /// </summary>
        private SourceTexture expTexture;
        private SourceTexture starTexture;
        private SourceTexture lockTexture;
        /// <summary>
        /// Badge on the portrait that shows either starTexture or lockTexture; Update decides its
        /// visibility and image.
        /// </summary>
        private ImageWidget starWidget;

        private Player target;
        private ToolTipRegion toolTipRegion = ToolTipRegion.None;

        private SourceTexture lifeTexture;
        private SourceTexture infinityTexture;
        /// <summary>
        /// Top-left of the lives line relative to the widget. It is set only by the constructor,
        /// when the player could respawn at that moment, and stays at (0,0) otherwise.
        /// </summary>
        private Point livesPos;

        public StatusWidget(Font font, int x, int y, ContentManager content)
            : base(x, y, 1, 1)
        {
            Font = font;
            EnforceClipping = false;

            // Crop effect that each ExpBar wraps in its own AngledCrop instance, so the two bars
            // can be given separate angles in Update.
            var exCrop = new AngledCrop(content, (string)null);

            var lifeTextures = content.LoadTexture(@"widgets\lives").Texture;
            this.lifeTexture = new SourceTexture(lifeTextures, new Rectangle(0, 0, 26, 21));
            // The heart icon is the 26x21 cell at the left of the lives sheet. The infinity sign
            // is a 28x21 cell starting at x 56 when the high-contrast font is on, and at x 27
            // otherwise.
            this.infinityTexture = new SourceTexture(lifeTextures, Engine.HighContrastFont ? new Rectangle(56, 0, 28, 21) : new Rectangle(27, 0, 28, 21));

            this.expTexture = content.LoadTexture(@"widgets\experience");
            this.starTexture = Resources.GetTexture("mastery_star");
            this.lockTexture = Resources.GetTexture("mastery_lock");

            // Both bars take one sheet cell as their area and sit at the same origin, so they
            // overlap as two arcs around one centre; MouseMove relies on that shared centre.
            playExpBar = new ExpBar(exCrop, null, new Rectangle(0, 0, expTexture.Width / 5, expTexture.Height / 2));
            formExpBar = new ExpBar(exCrop, null, new Rectangle(0, 0, expTexture.Width / 5, expTexture.Height / 2));

            portrait = new Portrait(
                content.LoadTexture(@"widgets\portraitbackground"),
                content.LoadTexture(@"widgets\portraitframe"),
                content.LoadEffect2D(@"shaders\mask"),
                0, 0);

            portrait.ContentOffset = new Vector2(0f, 6f);
            // Centres the portrait on the bar cell so it fills the middle of the rings.
            portrait.SetPosition(
                (playExpBar.Width - portrait.Width) / 2,
                (playExpBar.Height - portrait.Height) / 2);
            portrait.ClickThrough = true;

            // The labels start 6 pixels right of the bars, with the form label 5 pixels under the
            // level label.
            levelLabel = new Galsavel.Framework.Xna.GUI.Widgets.Label("", font, font.DefaultSize, playExpBar.Right + 6, portrait.Y, 0, 0, Padding.Zero, false, true, false, true, false);
            levelLabel.ClickThrough = true;

            formLabel = new Galsavel.Framework.Xna.GUI.Widgets.Label("", font, font.DefaultSize, levelLabel.X, levelLabel.Bottom + 5, 0, 0, Padding.Zero, false, true, false, true, false);
            formLabel.ClickThrough = true;

            AddChild(portrait);

            AddChild(formLabel);
            AddChild(levelLabel);
            AddChild(playExpBar);
            AddChild(formExpBar);

            // The badge is centred horizontally on the portrait and hangs below it, with only its
            // top third overlapping the portrait's bottom edge; it starts hidden.
            starWidget = new ImageWidget(starTexture, (portrait.Width - starTexture.Width) / 2, portrait.Height - starTexture.Height / 3);
            starWidget.ClickThrough = true;
            starWidget.Hide(false);
            portrait.AddChild(starWidget);

            // Sizes the widget to the farthest right and bottom edges of its children. Update
            // repeats this because label text changes the labels' widths.
            this.SetSize(Math.Max(formLabel.Right, levelLabel.Right), Math.Max(Math.Max(levelLabel.Bottom, formExpBar.Bottom), portrait.Bottom));

            // When the player can respawn, the right column is re-spaced into three rows (level,
            // form, lives), and pad splits the height left after three label heights into the two
            // gaps. For example, Height 80 and label height 20 give pad 10, so the form label
            // starts 10 below the level label's bottom and the lives line starts 13 below the form
            // label's bottom.
            if (Engine.Player != null && Engine.Player.CanRespawn)
            {
                var lh = levelLabel.Height;
                var pad = (Height - lh * 3) / 2;

                levelLabel.SetY(-1);//No idea why but it's necessary to align with form label
                formLabel.SetY(levelLabel.Bottom + pad);
                livesPos = new Point(levelLabel.X + 1, formLabel.Bottom + pad + 3);
            }
        }

        /// <summary>
        /// Chooses the tooltip by cursor position, checked in this order: a ring around the bars'
        /// centre (upper half for character experience, lower half for form points), then the level
        /// label, then the form label. Anywhere else disables the tooltip. The text is rebuilt on
        /// every move so it shows current values.
        /// </summary>
        protected override void MouseMove(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
        {
            base.MouseMove(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);

            var expBarHsCenter = new Vector2(playExpBar.X + playExpBar.Width / 2f, playExpBar.Y + playExpBar.Height / 2f);
            var mousePoint = new Vector2(x, y);

            var xDelta = mousePoint - expBarHsCenter;

            var distFromCenter = xDelta.Length();

            // The ring runs from just outside the portrait's radius to two pixels past the bars'
            // radius. With a 60-pixel portrait and a 100-pixel bar, it covers distances above 30
            // up to 52.
            if (distFromCenter > portrait.Width / 2 && distFromCenter <= playExpBar.Width / 2 + 2)
            {
                ToolTip.Opacity = Engine.ToolTipOpacity;
                ToolTip.Color = Engine.Colors.ToolTipBackground;

                ToolTipEnabled = true;
                // Screen Y grows downward, so a larger Y is the lower half, which is treated as
                // the form bar.
                if (mousePoint.Y > expBarHsCenter.Y)
                {
                    if (toolTipRegion != ToolTipRegion.FormExp)
                    {
                        toolTipRegion = ToolTipRegion.FormExp;
                        ResetToolTip();
                    }

                    // A mastered form shows "Mastered", and a locked form with nothing left to
                    // learn shows its lock message or "Locked.". Otherwise the tooltip shows
                    // points earned over points needed, with "?" for each number when there is no
                    // target.
                    if (target != null && target.CurrentForm.Mastered)
                        ToolTip.Text = "Mastered";
                    else if (target != null && target.CurrentForm.Locked && !target.CurrentForm.HasUnlearnedAbilities())
                        ToolTip.Text = target.CurrentForm.LockMessage ?? "Locked.";
                    else
                        ToolTip.Text = (target != null ? target.CurrentForm.Experience.ToStringInvariant() : "?") + "/" + (target != null ? target.CurrentForm.ExpToLevel.ToStringInvariant() : "?") + " form points";
                }
                else
                {
                    if (toolTipRegion != ToolTipRegion.Exp)
                    {
                        toolTipRegion = ToolTipRegion.Exp;
                        ResetToolTip();
                    }

                    ToolTip.Text = (target != null ? target.Experience.ToStringInvariant() : "?") + "/" + (target != null ? target.ExperienceToLevel.ToStringInvariant() : "?") + " experience";
                }
            }
            else if (levelLabel.WindowArea.Contains(x, y))
            {
                ToolTipEnabled = true;
                if (toolTipRegion != ToolTipRegion.Exp)
                {
                    toolTipRegion = ToolTipRegion.Exp;
                    ResetToolTip();
                }

                ToolTip.Opacity = Engine.ToolTipOpacity;
                ToolTip.Color = Engine.Colors.ToolTipBackground;

                ToolTip.Text = (target != null ? target.Experience.ToStringInvariant() : "?") + "/" + (target != null ? target.ExperienceToLevel.ToStringInvariant() : "?") + " experience";
            }
            else if (formLabel.WindowArea.Contains(x, y))
            {
                ToolTipEnabled = true;
                if (toolTipRegion != ToolTipRegion.FormExp)
                {
                    toolTipRegion = ToolTipRegion.FormExp;
                    ResetToolTip();
                }

                ToolTip.Opacity = Engine.ToolTipOpacity;
                ToolTip.Color = Engine.Colors.ToolTipBackground;

                if (target != null && target.CurrentForm.Mastered)
                    ToolTip.Text = "Mastered";
                else if (target != null && target.CurrentForm.Locked && !target.CurrentForm.HasUnlearnedAbilities())
                    ToolTip.Text = target.CurrentForm.LockMessage ?? "Locked.";
                else
                    ToolTip.Text = (target != null ? target.CurrentForm.Experience.ToStringInvariant() : "?") + "/" + (target != null ? target.CurrentForm.ExpToLevel.ToStringInvariant() : "?") + " form points";
            }
            else
            {
                ToolTipEnabled = false;
            }
        }

        /// <summary>
        /// With no target, experience is taken as 0 over 1, which avoids dividing by zero and
        /// leaves both bars empty; a mastered form's bar is likewise drawn as 0 over 1.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            int experience = target != null ? target.Experience : 0;
            int expToLevel = target != null ? target.ExperienceToLevel : 1;
            int formExperience = target != null && !target.CurrentForm.Mastered ? target.CurrentForm.Experience : 0;
            int formExpToLevel = target != null && !target.CurrentForm.Mastered ? target.CurrentForm.ExpToLevel : 1;

            const float edgePad = 0.1f;

            const float ExpPad = (float)(Math.PI - edgePad * 2);

            // Each bar's sweep is ExpPad (a half turn less 0.1 radians at each end) times the
            // filled fraction. With 30 of 100 experience, playPerc 0.3 gives a sweep of about 0.88
            // and a start angle of about 3.04 - 0.88 = 2.16. So the character arc's start moves as
            // it fills, while the form arc's start stays at -π + 0.1.
            var playPerc = (float)experience / (float)expToLevel;
            var playAngle = (float)Math.PI - edgePad - playPerc * ExpPad;
            // The sheet column comes from the fill counted in fifths: experience*5/expToLevel is
            // passed through Calc.Ceiling and lowered by one. A negative result means no image, so
            // the bar draws nothing.
            var playExp = Calc.Ceiling((double)((experience * 5) / (float)expToLevel)) - 1;

            var formPerc = (float)formExperience / (float)formExpToLevel;
            var formAngle = -(float)Math.PI + edgePad;
            var formExp = Calc.Ceiling((double)((formExperience * 5) / (float)formExpToLevel)) - 1;

            playExpBar.Crop.SetAngle(playAngle, playPerc * ExpPad);

            formExpBar.Crop.SetAngle(formAngle, formPerc * ExpPad);

            if (playExp >= 0)
            {
                // Takes a top-row cell for character experience. The crop is recentred on the new
                // source texture after each swap.
                playExpBar.Texture = new SourceTexture(expTexture, new Rectangle((playExp) * expTexture.Width / 5, 0, expTexture.Width / 5, expTexture.Height / 2));
                playExpBar.Crop.SetCenter(playExpBar.Texture, new Vector2(0.5f, 0.5f));
            }
            else
            {
                playExpBar.Texture = null;
            }

            if (formExp >= 0)
            {
                // Takes a bottom-row cell for form experience, chosen the same way as the
                // character cell.
                formExpBar.Texture = new SourceTexture(expTexture, new Rectangle((formExp) * expTexture.Width / 5, expTexture.Height / 2, expTexture.Width / 5, expTexture.Width / 5));
                formExpBar.Crop.SetCenter(formExpBar.Texture, new Vector2(0.5f, 0.5f));
            }
            else
            {
                formExpBar.Texture = null;
            }

            var level = "Level " + ((target != null && target.Mobile != null) ? target.Mobile.Level.ToString() : "?");
            levelLabel.Text = level;

            string formName;
            if (target != null)
            {
                // With a target, the portrait follows the target's Mobile and the form label shows
                // that mobile's display name. Without one, the portrait is cleared and "???" is
                // shown.
                portrait.Target = (target != null && target.Mobile != null) ? target.Mobile : null;
                formName = target.Mobile.DisplayName;
            }
            else
            {
                portrait.Target = null;
                formName = "???";
            }

            if (formLabel.Text != formName)
            {
                formLabel.Text = formName;
            }

            SetSize(Math.Max(formLabel.Right, levelLabel.Right), Math.Max(Math.Max(levelLabel.Bottom, formExpBar.Bottom), portrait.Bottom));

            //update the star
            var hasStars = target != null && target.CurrentForm.HasUnlearnedAbilities();
            // The badge is shown when hasStars is false, which includes having no target, and
            // hidden when the form has unlearned abilities. Each branch acts only when the
            // visibility must change.
            if (!hasStars && !starWidget.Visible)
            {
                starWidget.Show(false);
            }
            else if (hasStars && starWidget.Visible)
            {
                starWidget.Hide(false);
            }
            //always look to see if we need to change the texture.
            if (!hasStars && target != null)
            {
                if (target.CurrentForm.Locked)
                {
                    this.starWidget.Texture = this.lockTexture;
                }
                else
                {
                    this.starWidget.Texture = this.starTexture;
                }
            }

            return base.Update(currentTime);
        }

        /// <summary>
        /// Children draw first. The lives line is then drawn at livesPos offset by the on-screen x
        /// and y: the heart, then "x" and the count, or the infinity icon when Lives is negative.
        /// The respawn check is made again here against the current player.
        /// </summary>
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            if (Engine.Player != null && Engine.Player.CanRespawn)
            {
                Vector2 pos = new Vector2(x + livesPos.X, y + livesPos.Y);
                batch.Draw(lifeTexture, pos, Color.White);
                if (Engine.Player.Lives >= 0)
                {
                    //update the lives and render
                    Engine.GUI.DefaultFont.DrawString(batch, "x" + Engine.Player.Lives.ToStringInvariant(), Engine.GUI.DefaultFont.DefaultSize, pos + new Vector2(lifeTexture.Width + 3, 0), Color.White, true, false);
                }
                else
                {
                    batch.Draw(infinityTexture, pos + new Vector2(lifeTexture.Width + 3, 1), Color.White);
                }
            }
        }

        /// <summary>
        /// Image widget that draws its texture twice: first a dim full copy as the empty track,
        /// then the same image through its own AngledCrop, so only the filled arc shows at full
        /// colour.
        /// </summary>
        private class ExpBar : ImageWidget
        {
            private AngledCrop crop;

            public ExpBar(AngledCrop crop, SourceTexture texture, Rectangle windowArea)
                : base(texture, windowArea)
            {
                this.crop = new AngledCrop((Effect)crop);
                this.ClickThrough = true;
            }

            protected override void Render(SpriteBatch batch, int x, int y)
            {
                var c = Color;

                // For the track, the tint is mixed a third toward black and then halved.
                Color = c.Mix(Color.Black, 0.33f) * 0.5f;
                base.Render(batch, x, y);

                // The batch is restarted in Immediate mode with the crop effect so the second draw
                // is clipped to the arc. The colour is restored first so the arc uses the normal
                // tint.
                batch.End();
                Color = c;

                batch.Begin(SpriteSortMode.Immediate, crop);

                base.Render(batch, x, y);
            }

            public AngledCrop Crop { get { return crop; } }
        }

        /// <summary>
        /// The setter only stores the player. Update and MouseMove read the player's values each
        /// time, so changes to it show on the next tick.
        /// </summary>
        public Player Target
        {
            get { return target; }
            set
            {
                target = value;
            }
        }

        /// <summary>
        /// Forwarded to the portrait.
        /// </summary>
        public bool Mirrored
        {
            get { return portrait.Mirrored; }
            set { this.portrait.Mirrored = value; }
        }
    }
}
