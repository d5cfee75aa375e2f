/*
 * Builds the on-screen ability bar for the player's current mobile, along with the button and
 * window widgets it draws with. AbilitiesWidget rebuilds itself on every Update and whenever
 * Target is set. Each rebuild reuses or creates one AbilityWidget per targeted ability and
 * toggleable passive, assigns key bindings, lays the buttons out left to right, drops stale ones,
 * enables or disables them by stamina and mana, and recenters the bar. Clicks go to
 * widget_OnClick, which starts depossession, opens an item drop-down for throwing, or raises
 * OnUseAbility. OnscreenButton supplies the shared background, highlight, frame and binding label,
 * and MidBossWindow draws a framed window with an optional plasma glow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using static Galsavel.Framework.Xna.Timing;
using MidBoss;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MidBoss.GUI {
    public class AbilitiesWidget : Widget {
        
        public const int ButtonPadding = 2;

        private PC.Player target;
        /// <summary>
        /// Keyed by the Ability instance, so a button survives across per-frame rebuilds as long as
        /// the same ability object stays in the player's lists.
        /// </summary>
        private Dictionary<Ability, AbilityWidget> ablWidgets;
        /// <summary>
        /// Anchor point the bar is centered on horizontally; the real X is recomputed from it after
        /// every rebuild because the width changes with the ability count.
        /// </summary>
        private int originalX;
        private int originalY;
        public event UseAbilityEventHandler OnUseAbility;
        private int padding = 2;
        private int abilitySize = 32;
        private Font bindFont;
        /// <summary>
        /// Checked only when the Throw button is clicked; a false result makes the click do nothing
        /// at all.
        /// </summary>
        Func<bool> canThrow;
        ItemDropDown dropDown;
        
        public AbilitiesWidget(Font font, float ptSize, Font bindFont, PC.Player target, int x, int y, Func<bool> canThrow)
            : base(x, y, 0, 0)
        {
            Font = font;
            this.bindFont = bindFont;
            FontSize = ptSize;
            EnforceClipping = false;
            this.target = target;
            this.canThrow = canThrow;

            originalX = x;
            originalY = y;
            ablWidgets = new Dictionary<Ability, AbilityWidget>();
            UpdateAndRearrange();
        }

        public void SetOriginalPosition(int x, int y) {
            this.originalX = x;
            this.originalY = y;
        }

        /// <summary>
        /// Maps an input to a button by its left-to-right order, not by its stored binding. Possess
        /// picks index 0, and AbilityN picks index N+1, so Ability1 presses the third button.
        /// Depossess bypasses the buttons and starts depossession directly. An index past the last
        /// button, or a disabled button, does nothing.
        /// </summary>
        public void ActivateAbility(InputTypes type) {
            int num = -1;
            if (type == InputTypes.Possess) {
                num = 0;
            }
            else if (type == InputTypes.Depossess) {
                num = 1;
                Engine.Player.StartDepossess();
                return;
            }
            else if (type.ToStringInvariant().StartsWith("Ability")) {
                num = Convert.ToInt32(type.ToStringInvariant().Substring("Ability".Length)) + 1;
            }

            if (num == -1) return;

            int index = 0;
            foreach (var ablWidget in ablWidgets.Values.OrderBy(w => w.X)) {
                if (index == num) {
                    if (!ablWidget.IsEnabled) break;
                    ablWidget.Click();
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Safe to call every frame. Existing buttons are reused and only new abilities get widgets
        /// and click handlers, so handlers are never attached twice to the same button.
        /// </summary>
        protected void UpdateAndRearrange() {
            if (Target == null || Target.Mobile == null) return;
            // Deferred query: it is enumerated again by the removal pass below, once per widget,
            // so it reflects the player's lists at that moment.
            var abilities = target.TargetedAbilities.Concat(target.PassiveAbilities.Where(abl => abl.Toggle));
            // Guards against the same ability appearing twice in the combined sequence, so it gets
            // only one slot and one binding.
            var used = new HashSet<Ability>();
            int offset = 0;
            int index = 1;
            foreach (var ability in abilities) {
                ability.Owner = Target.Mobile;
                AbilityWidget btnAbility;
                if (ablWidgets.ContainsKey(ability))
                    btnAbility = ablWidgets[ability];
                else {
                    btnAbility = new AbilityWidget(Font, bindFont, FontSize, ability, 0, 0);
                    btnAbility.OnClick += new ClickEventHandler(widget_OnClick);
                    ablWidgets[ability] = btnAbility;
                    AddChild(btnAbility);
                }

                // Possess and Depossess get their own inputs and do not consume a number. Every
                // other ability takes the next AbilityN name, starting at Ability1. A number with
                // no matching enum member leaves that button unbound but still advances the count.
                if (!used.Contains(ability)) {
                    if (btnAbility.Ability is Possess)
                        Options.SetOnscreenButtonBinding(btnAbility, InputTypes.Possess);
                    else if (btnAbility.Ability is Depossess)
                        Options.SetOnscreenButtonBinding(btnAbility, InputTypes.Depossess);
                    else {
                        InputTypes type;
                        if (Enum.TryParse("Ability" + index.ToStringInvariant(), out type))
                            Options.SetOnscreenButtonBinding(btnAbility, type);
                        index++;
                    }
                    
                    // Slots are 34 pixels apart (32 icon plus 2 padding), so the third button sits
                    // at X = 68.
                    btnAbility.SetX(offset * (abilitySize + padding));
                    offset++;
                    used.Add(ability);
                }
            }

            // ToList copies the stale widgets first, because removing dictionary entries while
            // enumerating its Values would throw.
            foreach (var abl in ablWidgets.Values.Where(w => !abilities.Contains(w.Ability)).ToList()) {
                ablWidgets.Remove(abl.Ability);
                RemoveChild(abl);
            }

            // Width covers every button with padding only between them; three buttons give 3 * 34
            // - 2 = 100 by 32.
            int newWidth = ablWidgets.Count * (abilitySize + padding);
            if (ablWidgets.Count > 0) newWidth -= padding;
            if (newWidth == 0) SetSize(0, 0);
            else SetSize(newWidth, abilitySize);

            // Availability is left unchanged while the mobile is dead.
            if (!target.Mobile.IsDead) {
                foreach (var widget in ablWidgets.Values) {
                    if (widget.IsEnabled) {
                        // An enabled button is disabled once either cost exceeds the current pool,
                        // except a toggle that is switched on, which stays clickable so it can be
                        // turned off.
                        if (widget.Ability.StaCost > target.Mobile.Stamina.Current || widget.Ability.ManaCost > target.Mobile.Mana.Current) {
                            if (widget.Ability.Toggle) {
                                if (!widget.Ability.ToggledOn) widget.Disable();
                            }
                            else widget.Disable();
                        }
                    }
                    else {
                        // A disabled button comes back when both costs are affordable, or when it
                        // is a toggle that is currently on.
                        if (widget.Ability.StaCost <= target.Mobile.Stamina.Current && widget.Ability.ManaCost <= target.Mobile.Mana.Current)
                            widget.Enable();
                        else {
                            if (widget.Ability.Toggle && widget.Ability.ToggledOn) widget.Enable();
                        }
                    }
                }
            }

            // Centers on the anchor: a 100-pixel bar anchored at X = 400 is placed at X = 350.
            SetPosition(originalX - Width / 2, originalY);
        }

        void widget_OnClick(Widget source) {
            if (Target == null || Target.Mobile == null) return;
            var abilityWidget = source as AbilityWidget;
            abilityWidget.Ability.Owner = Target.Mobile;
            
            if (abilityWidget != null) {
                // Depossess and Throw are recognized by InternalName rather than by type. Every
                // other ability is handed to OnUseAbility.
                if (abilityWidget.Ability.InternalName == "Depossess") {
                    Engine.Player.StartDepossess();
                    return;
                }

                // When canThrow returns false, this branch ends without raising OnUseAbility,
                // because the else-if belongs to this check.
                if (abilityWidget.Ability.InternalName == "Throw") {
                    if (canThrow()) {
                        // The filter hides cursed equipped items when the settings make cursed
                        // items irremovable; everything else in inventory or equipment is offered.
                        dropDown = new ItemDropDown(Engine.Player.Inventory, Engine.Player.Equipment, Font, false, null, item => {
                            if (item is IEquippable && ((IEquippable)item).IsCursed(false) && Engine.Settings.IrremovableCursedItems &&
                                Engine.Player.Equipment.Contains(item)) {
                                return false;
                            }
                            return true;
                        }, true);
                        dropDown.ShowPlasma = false;
                        // Centers the drop-down under the clicked button, 4 pixels below its
                        // bottom edge, in this widget's parent coordinates.
                        dropDown.SetPosition(X + abilityWidget.X + abilityWidget.Width / 2 - dropDown.Width / 2, Y + abilityWidget.Bottom + 4);
                        dropDown.ShowNextFrame(this);
                        // The throw happens only when the drop-down hides, through
                        // ThrowItemSelected, so this click returns without using the ability.
                        dropDown.OnHide += new HideEventHandler(ThrowItemSelected);
                        return;
                    }
                }

                else if (OnUseAbility != null) {
                    OnUseAbility(abilityWidget.Ability, abilityWidget);
                }
            }
        }

        /// <summary>
        /// Runs on every hide, whether or not an item was picked; Throw decides what to do with a
        /// null selection.
        /// </summary>
        void ThrowItemSelected(Widget source, ref bool cancel) {
            var dropDown = source as ItemDropDown;
            if (dropDown == null) return;
            Throw(dropDown.SelectedItem);
        }

        public void Throw(Items.IItem item) {
            // Matches the exact Throw type through GetType, so an ability derived from Throw would
            // not be found here.
            var throwWidget = ablWidgets.Where(kvp => kvp.Key.GetType() == typeof(MidBoss.Entities.Abilities.Throw)).Select(kvp => kvp.Value).FirstOrDefault();
            if (throwWidget != null && throwWidget.Ability != null) {
                ((MidBoss.Entities.Abilities.Throw)throwWidget.Ability).Item = item;
                // The item is stored even when null, but the ability is only used when something
                // was selected, so closing the list without a choice cancels the throw.
                if (item != null) OnUseAbility(throwWidget.Ability, throwWidget);
            }
        }

        /// <summary>
        /// Rebuilding every frame keeps buttons, bindings and enabled states in step with stamina,
        /// mana and ability changes without any event wiring.
        /// </summary>
        protected override System.TimeSpan? Update(TimeSpan currentTime) {
            UpdateAndRearrange();
            return base.Update(currentTime);
        }

        public PC.Player Target {
            get { return target; }
            // Rebuilds at once, so the bar reflects the new player before the next frame.
            set {
                target = value;
                UpdateAndRearrange();
            }
        }

        /// <summary>
        /// The most recent throw drop-down; null until Throw is first clicked with canThrow true,
        /// and replaced on each later click.
        /// </summary>
        public ItemDropDown DropDown {
            get { return dropDown; }
        }
    }

    /// <summary>
    /// Square icon button that layers a tinted background, the icon or a custom rendering, an
    /// active or blinking highlight, and a frame, with a small key-binding label in its corner.
    /// </summary>
    public class OnscreenButton : ImageWidget {

        bool showFrame;
        SourceTexture background;
        SourceTexture frame;
        bool isActive;
        protected Color? secondaryColor;
        protected Color? cursedColor;
        bool blinking;
        protected Label lblBind;
        Font bindFont;

        public OnscreenButton(Font font, Font bindFont, float ptSize, SourceTexture texture, int x = 0, int y = 0, bool showFrame = true)
            : this(String.Empty, font, bindFont, ptSize, texture, x, y, showFrame) {
        }

        public OnscreenButton(string name, Font font, Font bindFont, float ptSize, SourceTexture texture, int x, int y, bool showFrame = true) 
            : base(name, null, x, y) {
            EnforceClipping = false;
            this.showFrame = showFrame;
            Texture = texture;

            background = Resources.GetTexture("abilityicon_bg");
            frame = Resources.GetTexture("abilityicon_frame");
            // The button's size is always that of the background texture, regardless of the icon
            // texture's size.
            SetSize(background.Width, background.Height);
            FadeDuration = TimeSpan.FromSeconds(0.075f);
            Font = font;
            if (ptSize != 0f) FontSize = ptSize;
            else FontSize = Font.DefaultSize;
            // Default background tint; subclasses may replace it, as AbilityWidget does every
            // frame.
            secondaryColor = Color.DarkGray.Mix(Color.Black, 0.75f);
            this.bindFont = bindFont;
            // Spans 4 pixels past each side and sits 4 pixels lower, so the bottom-right text
            // overhangs the corner. ClickThrough lets clicks on it reach the button.
            lblBind = new Label(String.Empty, this.bindFont, this.bindFont.DefaultSize, -4, 4, Width + 8, Height, Padding.Zero, false, false, false, false, false);
            lblBind.ClickThrough = true;
            lblBind.TextAlign = TextAlign.BottomRight;
            AddChild(lblBind);
        }

        public void Activate() {
            Click();
        }

        protected override void MouseUp(int x, int y, Galsavel.Framework.Xna.Input.MouseButton button) {
            base.MouseUp(x, y, button);
            var s = Resources.GetSound("sound_ui_click");
            if (s != null) s.Play();
        }

        protected virtual void UpdateToolTip() {
        }

        protected virtual bool CustomRender(SpriteBatch batch, int x, int y) {
            return false;
        }

        /// <summary>
        /// Draw order matters: background first, then the icon, then the highlight, and the frame
        /// last so it sits above everything.
        /// </summary>
        protected override void Render(SpriteBatch batch, int x, int y) {
            if (showFrame) {
                // With a cursed color the background is split in two, the left half in the
                // secondary tint and the right half in the cursed tint.
                if (this.cursedColor != null) {
                    var src = background.Source;

                    var halfRect = new Rectangle(src.X, src.Y, src.Width / 2, src.Height);
                    // The right half takes the remainder so odd widths stay covered: a 33-pixel
                    // source splits into 16 and 17.
                    var halfRect2 = new Rectangle(src.X + halfRect.Width, src.Y, src.Width - halfRect.Width, src.Height);

                    batch.Draw(background, new Rectangle(x, y, halfRect.Width, background.Height), halfRect,
                        (this.secondaryColor != null ? this.secondaryColor.Value : Color.White) * Opacity);
                    
                    batch.Draw(background, new Rectangle(x + halfRect.Width, y, halfRect2.Width, background.Height), halfRect2,
                        (this.cursedColor != null ? this.cursedColor.Value : Color.White) * Opacity);
                }
                else batch.Draw(background, new Vector2(x, y), (this.secondaryColor != null ? this.secondaryColor.Value : Color.White) * Opacity);
            }
            
            if (!CustomRender(batch, x, y))
                base.Render(batch, x, y);

            if (showFrame) {
                // An active button gets a steady white overlay. A blinking one gets a sine pulse
                // with a period of about 1.05 seconds whose factor peaks at 1.0 before the 0.66
                // scale.
                if (this.Active)
                    batch.Draw(background, new Vector2(x, y), Color.White * 0.66f * Opacity);
                else if (blinking)
                    batch.Draw(background, new Vector2(x, y), Color.White * ((float)Math.Sin(RealTime.TotalSeconds * 6f) * 0.75f + 0.25f) * 0.66f * Opacity);

                batch.Draw(frame, new Vector2(x, y), this.Color * Opacity);
            }
        }

        /// <summary>
        /// Disabled buttons are dimmed to a third of full opacity; Enabled restores it.
        /// </summary>
        protected override void Disabled() {
            SetOpacity(0.33f);
            base.Disabled();
        }

        protected override void Enabled() {
            SetOpacity(1f);
            base.Enabled();
        }

        /// <summary>
        /// Show and Hide are called only when visibility differs from the global setting, not every
        /// frame. The tooltip is refreshed every frame so it follows live values.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime) {
            if (lblBind.Visible != Engine.ShowKeyBinds) {
                if (Engine.ShowKeyBinds) lblBind.Show(false);
                else lblBind.Hide(false);
            }

            UpdateToolTip();
            return base.Update(currentTime);
        }

        /// <summary>
        /// Ignored while active; the blink is cleared by the Active setter whenever the active
        /// state changes.
        /// </summary>
        public void Blink() {
            if (!Active)
                blinking = true;
        }

        public virtual bool Active {
            get { return isActive; }
            set {
                if (isActive != value) blinking = false;
                isActive = value;
            }
        }

        Galsavel.Framework.Xna.Input.ButtonOrKey binding = default(Galsavel.Framework.Xna.Input.ButtonOrKey);
        public virtual Galsavel.Framework.Xna.Input.ButtonOrKey Binding {
            get { return binding; }
            set {
                // Repeating the same non-empty binding is skipped, but an empty binding is always
                // reassigned and its label rewritten.
                if (binding != Galsavel.Framework.Xna.Input.ButtonOrKey.Empty && binding == value) return;
                binding = value;
                string text = binding.ToString(true, true);
                // The label shows at most four characters: a six-character binding text shows only
                // its first four.
                lblBind.Text = text.Substring(0, Math.Min(4, text.Length));
            }
        }

        public virtual string BindText {
            get { return lblBind.Text; }
            set { lblBind.Text = value; }
        }
    }

    /// <summary>
    /// Ability button that also acts as the ability's owner when its tooltip is built, forwarding
    /// the cost queries straight to the ability itself.
    /// </summary>
    public class AbilityWidget : OnscreenButton, MidBoss.Entities.Abilities.IAbilityOwner {

        Ability ability;
        
        public AbilityWidget(Font font, Font bindFont, float ptSize, Ability ability, int x, int y, bool showFrame = true)
            : this(String.Empty, font, bindFont, ptSize, ability, x, y, showFrame) {
        }

        /// <summary>
        /// With no image name, the base receives a null texture and the button falls back to a text
        /// label.
        /// </summary>
        public AbilityWidget(string name, Font font, Font bindFont, float ptSize, Ability ability, int x, int y, bool showFrame = true)
            : base(name, font, bindFont, ptSize, !String.IsNullOrEmpty(ability.Image) ? Resources.GetTexture(ability.Image) : null, x, y, showFrame) {
            this.ability = ability;
            // The fallback label fills the whole button, is centered and word-wrapped at two
            // thirds of the font size, and passes clicks through.
            if (Texture == null) {
                var lblName = new Label(ability.Name, bindFont, FontSize * 0.66f, 0, 0, Width, Height, new Padding(0), false, false, false, false, false);
                lblName.TextAlign = new TextAlign(HorizontalAlign.Center, VerticalAlign.Middle);
                lblName.WordWrap = true;
                lblName.ClickThrough = true;
                AddChild(lblName);
            }
        }

        public int GetStaminaCost(Ability ability) {
            return ability.StaCost;
        }

        public int GetManaCost(Ability ability) {
            return ability.ManaCost;
        }

        public int GetExtraManaCost(Ability ability, Point targetPos) {
            return ability.GetExtraManaCost(targetPos);
        }

        public int GetExtraManaCost(Ability ability, IAttackable target) {
            return ability.GetExtraManaCost(target);
        }

        public int GetExtraStaminaCost(Ability ability, Point targetPos) {
            return ability.GetExtraStaminaCost(targetPos);
        }

        public int GetExtraStaminaCost(Ability ability, IAttackable target) {
            return ability.GetExtraStaminaCost(target);
        }

        /// <summary>
        /// The background tint follows the ability's color, updated each frame together with the
        /// tooltip title and text.
        /// </summary>
        protected override void UpdateToolTip() {
            if (ability != null) {
                ToolTip.Title = ability.Name;
                ToolTip.Text = ability.GetToolTipText(this);
                secondaryColor = ability.Color;
            }
            else {
                secondaryColor = null;
            }
            ToolTip.Opacity = Engine.ToolTipOpacity;
            ToolTip.Color = Engine.Colors.ToolTipBackground;
        }

        public Ability Ability {
            get { return ability; }
            set { ability = value; }
        }

        /// <summary>
        /// Only the getter is overridden, so highlighting follows the ability's Targeting flag and
        /// not the value stored by the inherited setter.
        /// </summary>
        public override bool Active {
            get {
                if (ability == null) return false;
                return ability.Targeting;
            }
        }

        void MidBoss.Entities.Abilities.IAbilityOwner.Activate() {
            
        }

        void MidBoss.Entities.Abilities.IAbilityOwner.Deactivate(bool canceled) {
            
        }

        bool MidBoss.Entities.Abilities.IAbilityOwner.IsItem {
            get { return false; }
        }
    }

    /// <summary>
    /// Framed window whose frame texture is stretched to its full size, with a plasma glow behind
    /// it unless ShowPlasma is turned off.
    /// </summary>
    public class MidBossWindow : FrameWidget {

        public bool ShowPlasma = true;

        public MidBossWindow(Color color, int x, int y, int width, int height, float opacity = 0.66f)
            : base(color, x, y, width, height, opacity) {
        }

        public MidBossWindow(string name, Color color, int x, int y, int width, int height, float opacity = 0.66f)
            : base(name, color, x, y, width, height, opacity) {
        }

        protected override void BeginRender(SpriteBatch batch) {
            if (ShowPlasma)
                RenderGlow(this, batch);

            base.BeginRender(batch);
        }

        /// <summary>
        /// Returns at once when window glow is disabled globally; it is static so other widgets can
        /// draw the same glow.
        /// </summary>
        public static void RenderGlow(Widget widget, SpriteBatch batch) {
            if (Engine.DisableWindowGlow) return;
            
            // While the GUI is modal, windows other than the modal one glow at half strength.
            float modMod = widget.GuiManager.Modal && !widget.Modal ? 0.5f : 1f;
            // Plasma is drawn in the GUI manager's viewport, and the previous viewport is restored
            // afterwards so later drawing is unaffected.
            var oldViewport = batch.GraphicsDevice.Viewport;
            batch.GraphicsDevice.Viewport = widget.GuiManager.Viewport;
            Plasma.Draw(widget.WindowArea, widget.Opacity * modMod);
            batch.GraphicsDevice.Viewport = oldViewport;
        }

        /// <summary>
        /// Draws only the stretched frame texture and skips base rendering; nothing is drawn when
        /// either the frame opacity or the widget opacity is zero.
        /// </summary>
        protected override void Render(SpriteBatch batch, int x, int y) {
            if (frameOpacity > 0f && Opacity > 0f)
                batch.Draw(frameTexture, new Rectangle(x, y, Width, Height), Color * Opacity * frameOpacity);
        }
    }
}
