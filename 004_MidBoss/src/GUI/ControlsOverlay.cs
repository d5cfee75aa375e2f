/*
 * Draws an on-screen guide for the eight movement directions, placing each direction's arrow on a
 * flattened ellipse around the screen centre with icons for the keys bound to it. Two clickable
 * labels sit above and below the guide. CheckCanRotate compares the current bindings with two
 * fixed keyboard layouts and sets canRotate and screenspaceControls. UpdateAll reads these flags
 * each frame to show or hide the rotate label, and the rotate click flips the layout. UpdateAll
 * also positions both labels with the same ellipse geometry that RenderControls uses for its
 * arrows, and RenderControls then draws the rotate arrows at the label's current position.
 */
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss.GUI
{
    /// <summary>
    /// A 1x1 widget at the origin whose drawing and child labels are placed relative to the screen
    /// size rather than its own bounds.
    /// </summary>
    public class ControlsOverlay : Widget
    {
        /// <summary>
        /// Static, so every overlay instance shares one value; lblHide_OnClick sets it to true
        /// whether the prompt is later accepted or declined.
        /// </summary>
        public static bool ForceHidden { get; set; }
        #region Variables

        /// <summary>
        /// lblRotate toggles between the two layouts; lblHide asks whether to turn the overlay off.
        /// </summary>
        Label lblRotate, lblHide;
        /// <summary>
        /// True only while the bindings match one of the two layouts that CheckCanRotate tests;
        /// UpdateAll hides lblRotate whenever it is false.
        /// </summary>
        bool canRotate = false;
        /// <summary>
        /// Records which layout matched last; when neither matches, CheckCanRotate leaves it
        /// unchanged, and the rotate click flips it.
        /// </summary>
        bool screenspaceControls = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Clipping is turned off because the widget itself is only 1x1, while everything it draws
        /// lies around the screen centre.
        /// </summary>
        public ControlsOverlay()
            : base(0, 0, 1, 1)
        {
            EnforceClipping = false;
            ClickThrough = true;

            FadeDuration = TimeSpan.FromSeconds(0.06);
            // The same font later measures lblHide's text in UpdateAll, so both must stay the same
            // font.
            Font = Resources.GetFont("Controls font");

            lblRotate = new Label("Rotate Controls", Font, 0, 0, true, true, false);
            lblRotate.TextPadding = new Padding(4, 0, 0, 0);
            AddChild(lblRotate);
            lblRotate.OnClick += lblRotate_OnClick;
            lblRotate.OnMouseOver += lblRotate_OnMouseOver;
            lblRotate.OnMouseOut += lblRotate_OnMouseOut;

            // Idle labels are drawn at 60% white; the mouse-over handlers raise this to full white
            // and the mouse-out handlers restore it.
            lblRotate.FontColor = Color.White * 0.6f;
            lblRotate.TextAlign = TextAlign.Center;
            // Widens the label by the widths of both arrow textures plus 1 px, so the arrows drawn
            // at its left and right edges in RenderControls sit beside the centred text.
            lblRotate.SetWidth(lblRotate.Width + Resources.GetTexture("controls_rotate_left").Width + Resources.GetTexture("controls_rotate_right").Width + 1);

            lblHide = new Label("Hide Controls", Font, 0, 0, true, true, false);
            lblHide.TextPadding = Padding.Zero;
            AddChild(lblHide);
            lblHide.OnClick += lblHide_OnClick;
            lblHide.OnMouseOver += lblHide_OnMouseOver;
            lblHide.OnMouseOut += lblHide_OnMouseOut;

            lblHide.FontColor = Color.White * 0.6f;

            // Runs once at construction; after bindings change elsewhere, CheckCanRotate must be
            // called again or canRotate and screenspaceControls stay stale.
            CheckCanRotate();
        }

        /// <summary>
        /// Each branch needs every direction to contain both a letter key and a numpad key of its
        /// layout. Contains only tests membership, so extra bindings on a direction do not break a
        /// match. The player-space layout moves each key one step round the circle: Up expects Q
        /// and NumPad7, which are UpLeft keys in screenspace. If, for example, NumPad8 is removed
        /// from Up, neither branch matches and the rotate label is hidden.
        /// </summary>
        public void CheckCanRotate()
        {
            // Keyboard screenspace
            if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.W)) &&
                Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.NumPad8)) &&
                Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.A)) &&
                Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.NumPad4)) &&
                Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.S)) &&
                Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.NumPad2)) &&
                Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.D)) &&
                Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.NumPad6)) &&
                Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.Q)) &&
                Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.NumPad7)) &&
                Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.E)) &&
                Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.NumPad9)) &&
                Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.Z)) &&
                Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.NumPad1)) &&
                Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.C)) &&
                Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.NumPad3)))
            {
                canRotate = true;
                screenspaceControls = true;
            }
            // Keyboard player-space
            else if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.Q)) &&
                Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.NumPad7)) &&
                Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.Z)) &&
                Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.NumPad1)) &&
                Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.C)) &&
                Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.NumPad3)) &&
                Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.E)) &&
                Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.NumPad9)) &&
                Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.A)) &&
                Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.NumPad4)) &&
                Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.W)) &&
                Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.NumPad8)) &&
                Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.S)) &&
                Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.NumPad2)) &&
                Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.D)) &&
                Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.NumPad6)))
            {
                canRotate = true;
                screenspaceControls = false;
            }
            else
            {
                // screenspaceControls is kept from its last value here.
                canRotate = false;
            }
        }

        #endregion

        #region Events

        private void lblRotate_OnMouseOut(Widget source, int x, int y)
        {
            lblRotate.FontColor = Color.White * 0.6f;
        }

        private void lblRotate_OnMouseOver(Widget source, int x, int y)
        {
            lblRotate.FontColor = Color.White;
        }

        /// <summary>
        /// Clicks are ignored without a recognised layout, even though UpdateAll also hides the
        /// label then.
        /// </summary>
        private void lblRotate_OnClick(Widget source)
        {
            if (!canRotate)
            {
                return;
            }

            // The null-conditional call skips the sound if GetSound returns null.
            Resources.GetSound("sound_ui_click")?.Play();

            // The flag is flipped before RebindControls so that call receives the layout being
            // switched to. The flag is not re-derived from the bindings, so it relies on the two
            // layouts swapping cleanly.
            screenspaceControls = !screenspaceControls;

            // Order matters: current options are saved, the new layout is applied, options are
            // read back, and only then does the active mode rebind its keys, so it sees the
            // reloaded bindings.
            Options.Save();
            Options.RebindControls(screenspaceControls);
            Options.Load();
            Options.Manager.Mode.RebindKeys();
        }

        private void lblHide_OnMouseOut(Widget source, int x, int y)
        {
            lblHide.FontColor = Color.White * 0.6f;
        }

        private void lblHide_OnMouseOver(Widget source, int x, int y)
        {
            lblHide.FontColor = Color.White;
        }

        /// <summary>
        /// ForceHidden is set before the prompt appears, so it does not depend on the answer. Only
        /// OnAccept is handled, so choosing No changes nothing further.
        /// </summary>
        private void lblHide_OnClick(Widget source)
        {
            Resources.GetSound("sound_ui_click")?.Play();

            ForceHidden = true;
            var prompt = new SimplePrompt("Hide overlay on future playthroughs?", "Yes", "No");
            prompt.OnAccept += prompt_OnAccept;
            GuiManager.Add(prompt, null);
            prompt.ShowDialog(true);
        }

        /// <summary>
        /// Clears the menu option and the engine flag together, then saves so the choice persists
        /// on later runs.
        /// </summary>
        void prompt_OnAccept(Widget source)
        {
            Options.Menu.SetOption("Show controls overlay", false);
            Engine.ShowControlOverlay = false;
            Options.Save();
        }

        #endregion

        public bool CanRotate {
            get {
                return canRotate;
            }
        }

        #region Methods

        /// <summary>
        /// Runs every frame before rendering. It first syncs lblRotate's visibility with canRotate,
        /// checking Visible so that Hide and Show are called only when the state changes. It then
        /// recomputes both label positions from the current screen size, so a resize is picked up
        /// on the next frame. The base call comes last so the children update at their new
        /// positions.
        /// </summary>
        public override Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle clipRect, ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible = true)
        {
            if (!canRotate)
            {
                if (lblRotate.Visible)
                {
                    lblRotate.Hide(false);
                }
            }
            else
            {
                if (!lblRotate.Visible)
                {
                    lblRotate.Show(false);
                }
            }

            // Geometry matches RenderControls. For a 720 px tall screen, scale is 1.5 and dist is
            // 247.5; after halving the vertical axis, the Up point is 123.75 px above centre (y =
            // 236.25) and the Down point is 123.75 px below it (y = 483.75).
            var scale = GuiManager.ScreenHeight / 480f;
            var dist = scale * 165f; // Distance from center
            var pos = new Vector2(GuiManager.ScreenWidth / 2, GuiManager.ScreenHeight / 2); // Center of screen
            Vector2
                posU = new Vector2(0, -1) * dist * new Vector2(1, 0.5f) + pos,
                posD = Vector2Extensions.Rotate(new Vector2(0, -1), MathHelper.Pi) * new Vector2(1, 0.5f) * dist + pos;

            // Sets lblRotate's top at 56*scale above the Up point minus half its height, centred
            // horizontally. At scale 1.5 the label's vertical centre lands 84 px above y = 236.25.
            // Point fields are ints, so size.X / 2 truncates.
            var size = new Point(lblRotate.Width, lblRotate.Height);
            var rpos = new Vector2(GuiManager.ScreenWidth / 2, posU.Y - 56 * scale - size.Y / 2);
            lblRotate.SetPosition(new Point((int)(rpos.X - size.X / 2), (int)rpos.Y));

            var str = lblHide.Text;
            // The hide label's size comes from measuring its text with the shared font, not from
            // the label's own width.
            size = Font.CalcDimensions(str, Font.DefaultSize);
            // Places the hide label's vertical centre 52*scale below the Down point, centred
            // horizontally.
            rpos = new Vector2(GuiManager.ScreenWidth / 2, posD.Y + 52 * scale - size.Y / 2);
            lblHide.SetPosition(new Point((int)(rpos.X - size.X / 2), (int)rpos.Y));

            return base.UpdateAll(currentTime, x, y, clipRect, ref handleMouse, ref handleScroll, ref handleHover, parentVisible);
        }

        protected override void BeginRender(SpriteBatch batch)
        {
            // Deferred sort with a null blend state, which in XNA falls back to the default alpha
            // blending.
            batch.Begin(SpriteSortMode.Deferred, null);
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            RenderControls(batch);
        }

        /// <summary>
        /// Joins the string form of each binding whose Key is non-zero with ", ". The first item
        /// gets no separator because s is still null. Returns null, not an empty string, when
        /// nothing qualifies. For example, two qualifying bindings give "X, Y".
        /// </summary>
        string GetBindString(InputTypes type)
        {
            var s = default(string);
            foreach (var b in Options.GetBindings(type))
            {
                if (b.Key != 0)
                {
                    s += (s != null ? ", " : "") + b.ToString(true, true);
                }
            }
            return s;
        }

        /// <summary>
        /// Draws a left-to-right row of key icons with a 4 px gap. The callers' keyWidth formulas
        /// assume that same gap, so the two must change together.
        /// </summary>
        void DrawKeys(SpriteBatch batch, List<SourceTexture> keys, Vector2 pos)
        {
            // Truncates the start position to whole pixels so the icons are not drawn at
            // fractional offsets.
            pos = new Vector2((int)pos.X, (int)pos.Y);
            foreach (var key in keys)
            {
                batch.Draw(key, pos, Color.White * Opacity);
                pos.X += key.Width + 4;
            }
        }

        /// <summary>
        /// Each direction takes the unit vector (0,-1), rotates it by a multiple of pi/4, halves
        /// its vertical part to flatten the circle into an ellipse twice as wide as tall, scales it
        /// by dist and adds the centre. For a 720 px screen, the diagonal points lie about 175 px
        /// sideways and 87.5 px vertically from the centre. The candidate icons are checked letter
        /// keys first, then numpad keys, which sets their drawing order; only those four keys per
        /// direction can appear.
        /// </summary>
        private void RenderControls(SpriteBatch spriteBatch)
        {
            var w = GuiManager.ScreenWidth;
            var h = GuiManager.ScreenHeight;

            // Maintain the same visual scale of the distringuishing circles in the overlay regardless of the screen size
            float scale = (float)h / 480f;
            float dist = scale * 165f; // Distance from center

            var pos = new Vector2(w / 2, h / 2); // Center of screen
            Vector2 offset;
            SourceTexture texture;
            var color = Color.White * Opacity;
            // One list is reused for every direction, so it is cleared before each direction's
            // keys are collected.
            var keys = new List<SourceTexture>();

            // Up
            texture = Resources.GetTexture("controls_up");
            offset = new Vector2(0, -1) * dist * new Vector2(1, 0.5f) + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.W))) keys.Add(Resources.GetTexture("key_w"));
            if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.Q))) keys.Add(Resources.GetTexture("key_q"));
            if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.NumPad8))) keys.Add(Resources.GetTexture("key_n8"));
            if (Options.GetBindings(InputTypes.Up).Contains(new ButtonOrKey(Keys.NumPad7))) keys.Add(Resources.GetTexture("key_n7"));
            if (keys.Count > 0)
            {
                // Row width is the sum of icon widths plus 4 px per gap; for example, two 20 px
                // icons give 44 px. The row is then centred on the arrow horizontally and sits 3
                // px above it. The first icon's height is used for the whole row.
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                DrawKeys(spriteBatch, keys, offset + new Vector2(-keyWidth / 2, -keys[0].Height - texture.Height / 2 - 3));
            }

            // Up-Right
            texture = Resources.GetTexture("controls_upright");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), MathHelper.PiOver4) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.E))) keys.Add(Resources.GetTexture("key_e"));
            if (Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.W))) keys.Add(Resources.GetTexture("key_w"));
            if (Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.NumPad9))) keys.Add(Resources.GetTexture("key_n9"));
            if (Options.GetBindings(InputTypes.UpRight).Contains(new ButtonOrKey(Keys.NumPad8))) keys.Add(Resources.GetTexture("key_n8"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Right-hand directions start their row 3 px to the right of the arrow's edge, so
                // keyWidth does not affect their placement.
                DrawKeys(spriteBatch, keys, offset + new Vector2(texture.Width / 2 + 3, -keys[0].Height - texture.Height / 2 - 1));
            }

            // Right
            texture = Resources.GetTexture("controls_right");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), MathHelper.PiOver2) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.D))) keys.Add(Resources.GetTexture("key_d"));
            if (Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.E))) keys.Add(Resources.GetTexture("key_e"));
            if (Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.NumPad6))) keys.Add(Resources.GetTexture("key_n6"));
            if (Options.GetBindings(InputTypes.Right).Contains(new ButtonOrKey(Keys.NumPad9))) keys.Add(Resources.GetTexture("key_n9"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Vertically centres the row on the arrow's anchor point using half the first
                // icon's height.
                DrawKeys(spriteBatch, keys, offset + new Vector2(texture.Width / 2 + 3, -keys[0].Height / 2));
            }

            // Down-Right
            texture = Resources.GetTexture("controls_downright");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), 3 * MathHelper.PiOver4) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.C))) keys.Add(Resources.GetTexture("key_c"));
            if (Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.D))) keys.Add(Resources.GetTexture("key_d"));
            if (Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.NumPad3))) keys.Add(Resources.GetTexture("key_n3"));
            if (Options.GetBindings(InputTypes.DownRight).Contains(new ButtonOrKey(Keys.NumPad6))) keys.Add(Resources.GetTexture("key_n6"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Places the row below the right edge of the arrow, 1 px beneath it.
                DrawKeys(spriteBatch, keys, offset + new Vector2(texture.Width / 2 + 3, texture.Height / 2 + 1));
            }

            // Down
            texture = Resources.GetTexture("controls_down");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), MathHelper.Pi) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.S))) keys.Add(Resources.GetTexture("key_s"));
            if (Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.C))) keys.Add(Resources.GetTexture("key_c"));
            if (Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.NumPad2))) keys.Add(Resources.GetTexture("key_n2"));
            if (Options.GetBindings(InputTypes.Down).Contains(new ButtonOrKey(Keys.NumPad3))) keys.Add(Resources.GetTexture("key_n3"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Centred under the arrow like the Up row, 3 px below it.
                DrawKeys(spriteBatch, keys, offset + new Vector2(-keyWidth / 2, texture.Height / 2 + 3));
            }

            // Down-Left
            texture = Resources.GetTexture("controls_downleft");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), 5 * MathHelper.PiOver4) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.Z))) keys.Add(Resources.GetTexture("key_z"));
            if (Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.S))) keys.Add(Resources.GetTexture("key_s"));
            if (Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.NumPad1))) keys.Add(Resources.GetTexture("key_n1"));
            if (Options.GetBindings(InputTypes.DownLeft).Contains(new ButtonOrKey(Keys.NumPad2))) keys.Add(Resources.GetTexture("key_n2"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Left-hand directions end their row 3 px before the arrow's left edge, which is
                // why the full keyWidth is subtracted from the start position.
                DrawKeys(spriteBatch, keys, offset + new Vector2(-texture.Width / 2 - 3 - keyWidth, texture.Height / 2 + 1));
            }

            // Left
            texture = Resources.GetTexture("controls_left");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), 3 * MathHelper.PiOver2) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.A))) keys.Add(Resources.GetTexture("key_a"));
            if (Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.Z))) keys.Add(Resources.GetTexture("key_z"));
            if (Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.NumPad4))) keys.Add(Resources.GetTexture("key_n4"));
            if (Options.GetBindings(InputTypes.Left).Contains(new ButtonOrKey(Keys.NumPad1))) keys.Add(Resources.GetTexture("key_n1"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Same vertical centring as Right, mirrored to the left side.
                DrawKeys(spriteBatch, keys, offset + new Vector2(-texture.Width / 2 - 3 - keyWidth, -keys[0].Height / 2));
            }

            // Up-Left
            texture = Resources.GetTexture("controls_upleft");
            offset = Vector2Extensions.Rotate(new Vector2(0, -1), 7 * MathHelper.PiOver4) * new Vector2(1, 0.5f) * dist + pos;

            spriteBatch.DrawCentered(CenterOptions.X, texture, offset, color);
            keys.Clear();
            if (Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.Q))) keys.Add(Resources.GetTexture("key_q"));
            if (Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.A))) keys.Add(Resources.GetTexture("key_a"));
            if (Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.NumPad7))) keys.Add(Resources.GetTexture("key_n7"));
            if (Options.GetBindings(InputTypes.UpLeft).Contains(new ButtonOrKey(Keys.NumPad4))) keys.Add(Resources.GetTexture("key_n4"));
            if (keys.Count > 0)
            {
                var keyWidth = keys.Select(k => k.Width).Sum() + (keys.Count - 1) * 4;
                // Placed above and to the left of the arrow, mirroring Up-Right.
                DrawKeys(spriteBatch, keys, offset + new Vector2(-texture.Width / 2 - 3 - keyWidth, -keys[0].Height - texture.Height / 2 - 1));
            }

            // Screenspace toggle
            var bpos = new Vector2(lblRotate.Position.X, lblRotate.Position.Y);

            if (lblRotate.Visible)
            {
                texture = Resources.GetTexture("controls_rotate_left");
                // Arrows take the label's current FontColor, so they dim and brighten with hover,
                // and they fade with both the label's and the overlay's opacity.
                spriteBatch.Draw(texture, bpos, lblRotate.FontColor * lblRotate.Opacity * Opacity);

                texture = Resources.GetTexture("controls_rotate_right");
                // The right arrow is aligned so its right edge meets the label's right edge,
                // inside the extra width reserved in the constructor.
                spriteBatch.Draw(texture, new Vector2(lblRotate.Right, lblRotate.Y) - new Vector2(texture.Width, 0), lblRotate.FontColor * lblRotate.Opacity * Opacity);
            }
        }

        #endregion
    }
}
