/*
 * Builds the dialog shown when the player can possess a creature. For each core attribute it lists
 * the current value against the value after taking the target's form, and it notes the full heal.
 * Once the possessed-form tutorial has been seen, or tutorials are off, it also offers soul
 * draining and shows the health gain. The constructor stacks widgets top to bottom, placing each
 * under the bottom of the last added child, then sets the window width to the widest row and
 * centers the title, labels and buttons. Button clicks and the Accept, Drain and Cancel methods
 * raise OnAccept, OnDrain and OnCancel with the window as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using MidBoss.PC;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;

using GalsavelFont = Galsavel.Framework.Xna.Fonts.Font;
using ControlCode = TextureFontLib.ControlCode;
using MidBoss.Attributes;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Input;
using System.Reflection;

namespace MidBoss.GUI {
	public class PossessWindow : MidBossWindow {
		private Player player;
		private IMobile target;

		private ButtonWidget btnYes;
		private ButtonWidget btnDrain;
		private ButtonWidget btnNo;

		public event ClickEventHandler OnAccept;
		public event ClickEventHandler OnDrain;
		public event ClickEventHandler OnCancel;

		public PossessWindow(GalsavelFont font, float ptSize, Player player, IMobile target, GalsavelFont bindFont) : base(Color.Black, 0, 0, 1, 1, 0.66f) {
			EnforceClipping = false;
			Font = font;
			FontSize = ptSize;
			var msg = Tutorial.GetMessage<GUI.TutorialMessages.PossessedFormMessage>();
			// hideTutorial is true when the possessed-form tutorial message was seen at or after
			// its last change, or when tutorials are disabled. The drain row, its button and the
			// key hints are shown only when it is true.
			bool hideTutorial = (msg.LastSeen >= msg.Modified);
			if (!Tutorial.Enabled) {
				hideTutorial = true;
			}

			Padding pad = new Padding(8);

			this.player = player;
			this.target = target;
			SetPadding(pad);
			int maxLabelSize = 0;

			// Adds a glyph to the title when the player already has a mastered form with the same
			// display name.
			var title = new Label("Possess " + target.DisplayName.ToLowerInvariant() + "?" + (player.GetFormByDisplayName(target.DisplayName) is Form form && form.Mastered ? " " + '\xe006'.ToStringInvariant() : ""), Font, FontSize, 0, 0);
			title.EnforceClipping = false;
			title.TextPadding = Padding.Zero;
			AddChild(title);
			maxLabelSize = Math.Max(maxLabelSize, title.Width);

			List<ModifiableAttribute> attribs = player.Mobile.Attributes.ToList();

			// When the target's class carries an IsFormAttribute naming a type, the multipliers
			// come from a new spawned instance of that parent form; if that instance is not an
			// IMobile, the target itself is used.
			IMobile targetType = target;
			IsFormAttribute tFormAttrib = target.GetType().GetCustomAttribute(typeof(IsFormAttribute)) as IsFormAttribute;
			if (tFormAttrib != null && tFormAttrib.Type != null) {
				SpawnableEntity parentForm = Spawner.SpawnableEntities[tFormAttrib.Type];
				targetType = Spawner.InstanceEntity(parentForm) as IMobile ?? target;
			}

			List<ModifiableAttribute> targetAttribs = targetType.Attributes.ToList();

			var keyVals = new List<KeyValueWidget<string>>();

			int y = title.Bottom + pad.Y / 2;

			// Attributes are paired by index, so the player's list and the form's list must hold
			// the same attributes in the same order, and the form list must be at least as long.
			for (int i = 0; i < attribs.Count; i++) {
				if (attribs[i] is CoreAttribute) {
					int startValue = ((CoreAttribute)attribs[i]).UnmodifiedValue;
					// The new value is the player's base value scaled by the form's multiplier.
					// For example, base 10 with multiplier 1.5 gives 15, and since 10 < 15 the 15
					// is drawn in the increased-attribute color; equal values stay uncolored.
					int newValue = Calc.Round(attribs[i].BaseValue * targetAttribs[i].BaseMultiplier);
					string valueString;

					if (startValue < newValue) {
						valueString = startValue + " ->  " + (string)ControlCode.FromColor(Engine.Colors.IncreasedAttribute) + newValue + (string)ControlCode.FromColor(null);
					}
					else if (startValue > newValue) {
						valueString = startValue + " ->  " + (string)ControlCode.FromColor(Engine.Colors.DecreasedAttribute) + newValue + (string)ControlCode.FromColor(null);
					}
					else {
						valueString = startValue + " ->  " + newValue;
					}


					// Starting row width is the name, plus the value text, plus three paddings;
					// every row is later stretched to the final window width.
					int width = Font.CalcWidth(attribs[i].Name, Font.DefaultSize, false, false, 0) + font.CalcWidth(valueString, Font.DefaultSize, false, false, 0) + pad.X * 3;
					ControlCode? nameColor = null;
					// Colors the attribute name by its group; names not listed stay plain.
					switch (attribs[i].Name) {
						case "Strength":
						case "Sorcery":
							nameColor = ControlCode.FromColor(Engine.Colors.ViolenceText);
							break;
						case "Precision":
						case "Affliction":
							nameColor = ControlCode.FromColor(Engine.Colors.CrueltyText);
							break;
						case "Toughness":
						case "Resistance":
							nameColor = ControlCode.FromColor(Engine.Colors.AdamancyText);
							break;
						case "Endurance":
						case "Constitution":
						case "Spirit":
							nameColor = ControlCode.FromColor(Engine.Colors.RelentlessText);
							break;
					}
					string name = attribs[i].Name;
					if (nameColor != null) {
						name = (string)nameColor.Value + name + (string)ControlCode.FromColor(null);
					}
					KeyValueWidget<string> l = new KeyValueWidget<string>(Font, name, width, valueString, 0, y);
					// Steps down 1.2 line heights so rows have some spacing.
					y += (int)Math.Ceiling(Font.GetLineSize(false, false) * 1.2f);
					maxLabelSize = Math.Max(maxLabelSize, l.Width);
					l.ToolTip.Text = attribs[i].Description;
					l.ToolTip.Opacity = Engine.ToolTipOpacity;
					l.ToolTip.Color = Engine.Colors.ToolTipBackground;
					keyVals.Add(l);
					AddChild(l);
				}
			}
			// The heal value is colored only when the player is below maximum health.
			KeyValueWidget<string> h = new KeyValueWidget<string>(Font, "Heal", 0, (string)ControlCode.FromColor((int)player.Mobile.Health >= player.Mobile.Health.Max ? (Color?)null : Engine.Colors.IncreasedAttribute) + "100%" + (string)ControlCode.FromColor(null), 0, y);
			AddChild(h);
			keyVals.Add(h);
			h.ToolTip.Text = "Possessing a creature heals you to full health.";
			h.ToolTip.Opacity = Engine.ToolTipOpacity;
			h.ToolTip.Color = Engine.Colors.ToolTipBackground;

			// From here each widget is placed below Children.Last(). When the tutorial is not
			// hidden, the skipped OR, drain and health rows take no space and the buttons follow
			// the heal row directly.
			y = Children.Last().Bottom + pad.Top;
			Label or = new Label("OR", Font, 0, y, true, true, false);
			or.EnforceClipping = false;
			or.TextPadding = Padding.Zero;

			if (hideTutorial) {
				AddChild(or);
				maxLabelSize = Math.Max(maxLabelSize, or.Width);
			}

			Label drain = new Label(string.Format("Drain {0} soul?", Entity.FormatName(target, true, null, true)), Font, 0, Children.Last().Bottom + pad.Top, false, false, false);
			drain.EnforceClipping = false;
			drain.TextPadding = Padding.Zero;

			if (hideTutorial) {
				AddChild(drain);
				maxLabelSize = Math.Max(maxLabelSize, drain.Width);
			}

			// Draining restores 10% of each maximum, capped at the player's maximum. For example,
			// player max 50 and target max 30 give 5 + 3 = 8, so 45 health becomes 50. At 50
			// health, afterHealth equals the current value and the drain is disabled below.
			int bonus = Calc.Round(player.Mobile.Health.Max * 0.1) + Calc.Round(target.Health.Max * 0.1);
			int afterHealth = Math.Min((int)player.Mobile.Health + bonus, player.Mobile.Health.Max);

			string drainValue = ((int)player.Mobile.Health) + " -> " + (afterHealth > ((int)player.Mobile.Health) ? (string)ControlCode.FromColor(Engine.Colors.IncreasedAttribute) : "") + afterHealth + ControlCode.FromColor(null);

			int drainWidth = Font.CalcWidth("Health", Font.DefaultSize, false, false, 0) + font.CalcWidth(drainValue, Font.DefaultSize, false, false, 0) + pad.X * 3;

			KeyValueWidget<string> hp = new KeyValueWidget<string>(Font, "Health", drainWidth, drainValue, 0, Children.Last().Bottom + pad.Top);
			if (hideTutorial) {
				maxLabelSize = Math.Max(maxLabelSize, hp.Width);
				AddChild(hp);
			}

			btnYes = new ButtonWidget("Possess", Font, FontSize, 0, Children.Last().Bottom + pad.Y/2, 71, Font.GetLineSize(FontSize * 1.5f, false, false));
			btnYes.OnClick += btnYes_OnClick;
			AddChild(btnYes);

			btnDrain = new ButtonWidget("Drain", Font, FontSize, 0, btnYes.Y, btnYes.Width, btnYes.Height);
			btnDrain.OnClick += btnDrain_OnClick;
			if (hideTutorial) {
				AddChild(btnDrain);
			}
			btnNo = new ButtonWidget("Cancel", Font, FontSize, 0, btnYes.Y, btnYes.Width, btnYes.Height);
			btnNo.OnClick += btnNo_OnClick;
			AddChild(btnNo);
			// Width of the visible button row with pad.X / 3 gaps (2 for padding 8); it is used
			// both to size the window and to center the row.
			int btnWidth;
			if (hideTutorial) {
				btnWidth = btnYes.Width + pad.X / 3 + btnDrain.Width + pad.X / 3 + btnNo.Width;
			}
			else {
				btnWidth = btnYes.Width + pad.X / 3 + btnNo.Width;
			}
			maxLabelSize = Math.Max(maxLabelSize, btnWidth);
			maxLabelSize = Math.Max(maxLabelSize, Height / 2);

			// The window is the widest row plus padding, and all centering below is done within
			// maxLabelSize.
			SetWidth(maxLabelSize + pad.X);

			title.SetX((maxLabelSize - title.Width) / 2);

			// Only Possess is centered directly; the other buttons chain to its right in the same
			// order as the width sum.
			btnYes.SetX((maxLabelSize - btnWidth) / 2);

			if (hideTutorial) {
				btnDrain.SetX(btnYes.X + btnYes.Width + pad.X / 3);
				btnNo.SetX(btnDrain.X + btnDrain.Width + pad.X / 3);
			}
			else {
				btnNo.SetX(btnYes.X + btnYes.Width + pad.X / 3);
			}

			or.SetX((maxLabelSize - or.Width) / 2);
			drain.SetX((maxLabelSize - drain.Width) / 2);

			// Stretches every key/value row to the common width so the values line up.
			foreach (KeyValueWidget<string> attrib in keyVals) {
				attrib.SetWidth(maxLabelSize);
			}
			hp.SetWidth(maxLabelSize);

			// A drain that would gain nothing disables both the button and the health row, and
			// Drain() then does nothing either.
			if (afterHealth <= ((int)player.Mobile.Health)) {
				btnDrain.Disable();
				hp.Disable();
			}
			hp.ToolTipEnabled = true;
			hp.ToolTip.Text = $"Soul draining will heal you for 10% of target's maximum HP plus 10% of your own maximum HP for a total of up to {bonus} HP.";
			hp.ToolTip.Opacity = Engine.ToolTipOpacity;
			hp.ToolTip.Color = Engine.Colors.ToolTipBackground;

			// Key hints sit just under the button row, each centered under its button, dimmed to
			// 60% white and brightened while the mouse is over that button. Confirm and DrainSoul
			// show their first binding and are skipped when its Key is None; Cancel always shows
			// Escape.
			if (hideTutorial && Engine.ShowKeyBinds) {
				int start = Children.Last().Bottom;

				ButtonOrKey bind = Options.GetBindings(InputTypes.Confirm).FirstOrDefault();
				if (bind.Key != Microsoft.Xna.Framework.Input.Keys.None) {
					Label possessKeybind = new Label(bind.ToString(true), bindFont, 0, start, false, false, false);
					possessKeybind.TextPadding = Padding.Zero;
					possessKeybind.EnforceClipping = false;
					possessKeybind.ClickThrough = true;
					possessKeybind.SetX(btnYes.X + (btnYes.Width - possessKeybind.Width) / 2);
					possessKeybind.FontColor = Color.White * 0.6f;
					AddChild(possessKeybind);
					btnYes.OnMouseOver += (Widget s, int mx, int my) => { possessKeybind.FontColor = Color.White; };
					btnYes.OnMouseOut += (Widget s, int mx, int my) => { possessKeybind.FontColor = Color.White * 0.6f; };
				}
				ButtonOrKey altConfBind = Options.GetBindings(InputTypes.DrainSoul).FirstOrDefault();
				if (altConfBind.Key != Microsoft.Xna.Framework.Input.Keys.None) {
					Label drainKeybind = new Label(altConfBind.ToString(true), bindFont, 0, start, false, false, false);
					drainKeybind.TextPadding = Padding.Zero;
					drainKeybind.EnforceClipping = false;
					drainKeybind.ClickThrough = true;
					drainKeybind.SetX(btnDrain.X + (btnDrain.Width - drainKeybind.Width) / 2);
					drainKeybind.FontColor = Color.White * 0.6f;
					AddChild(drainKeybind);
					btnDrain.OnMouseOver += (Widget s, int mx, int my) => { drainKeybind.FontColor = Color.White; };
					btnDrain.OnMouseOut += (Widget s, int mx, int my) => { drainKeybind.FontColor = Color.White * 0.6f; };
				}
				ButtonOrKey cancelBind = new ButtonOrKey(Microsoft.Xna.Framework.Input.Keys.Escape);
				if (cancelBind.Key != Microsoft.Xna.Framework.Input.Keys.None) {
					Label cancelKeybind = new Label(cancelBind.ToString(true), bindFont, 0, start, false, false, false);
					cancelKeybind.TextPadding = Padding.Zero;
					cancelKeybind.EnforceClipping = false;
					cancelKeybind.ClickThrough = true;
					cancelKeybind.SetX(btnNo.X + (btnNo.Width - cancelKeybind.Width) / 2);
					cancelKeybind.FontColor = Color.White * 0.6f;
					AddChild(cancelKeybind);

					btnNo.OnMouseOver += (Widget s, int mx, int my) => { cancelKeybind.FontColor = Color.White; };
					btnNo.OnMouseOut += (Widget s, int mx, int my) => { cancelKeybind.FontColor = Color.White * 0.6f; };
				}
			}

			// Height is set last so that it also covers the optional key hints.
			SetHeight(Children.Last().Bottom + pad.Y);
		}

		private void btnYes_OnClick(Widget source) {
			if (OnAccept != null) {
				OnAccept(this);
			}
		}

		private void btnDrain_OnClick(Widget source) {
			if (OnDrain != null) {
				OnDrain(this);
			}
		}

		private void btnNo_OnClick(Widget source) {
			if (OnCancel != null) {
				OnCancel(this);
			}
		}

		/// <summary>
		/// Accept, Cancel and Drain let key input raise the same events as the buttons, but only
		/// while the matching button is enabled.
		/// </summary>
		public void Accept() {
			if (btnYes.IsEnabled) {
				btnYes_OnClick(null);
			}
		}

		public void Cancel() {
			if (btnNo.IsEnabled) {
				btnNo_OnClick(null);
			}
		}

		internal void Drain() {
			if (btnDrain.IsEnabled) {
				btnDrain_OnClick(null);
			}
		}

		/// <summary>
		/// Uses the width and height worked out in the constructor.
		/// </summary>
		public void Center() {
			SetPosition((GuiManager.ScreenWidth - Width) / 2, (GuiManager.ScreenHeight - Height) / 2);
		}

		public IMobile Target {
			get {
				return target;
			}
		}
	}
}
