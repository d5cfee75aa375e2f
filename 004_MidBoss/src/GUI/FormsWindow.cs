/*
 * Shows the player's known forms as a scrolling strip of portraits, with one form at a time shown
 * in detail below: its progress towards the next ability, name, types, size and attribute
 * multipliers, learned abilities and equip slots. Arrow clicks, or clicks on a side portrait,
 * start a short eased scroll. Update advances that scroll, and when it ends EndScroll moves
 * curForm to the neighbouring form and rebuilds the labels. Every lookup goes through curForm, the
 * shown form's FormName. Choosing an entry in a slot combo equips or unequips through the player,
 * and the settingEquippedFormText flag stops the window's own slot refreshes from being sent back
 * as equips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.PC;

namespace MidBoss.GUI
{
	
	public class FormsWindow : MidBossWindow
	{
		private int formHeight;
		private int formWidth;
		private Player player;
		/// <summary>
		/// FormName of the form shown in detail, and the key GetCurrentForm and GetCurrentFormIndex
		/// search by.
		/// </summary>
		private string curForm;
		private Padding padding;
		private ImageWidget btnPrevForm;
		private ImageWidget btnNextForm;
		private Label lblFormName;
		private KeyValueWidget<string> size;
		private KeyValueWidget<string> strength;
		private KeyValueWidget<string> power;
		private KeyValueWidget<string> focus;
		private KeyValueWidget<string> force;
		private KeyValueWidget<string> toughness;
		private KeyValueWidget<string> resistance;
		private KeyValueWidget<string> constitution;
		private KeyValueWidget<string> endurance;
		private KeyValueWidget<string> spirit;
		private Label lblType;
		private Label lblLearned;
		private Label lblStats;
		private Label lblEquipped;
		private ComboBox[] equipped;
		/// <summary>
		/// Maps each learned-ability label to its ability so tooltips can be rebuilt when shown;
		/// UpdateLabels replaces the labels and entries whenever the shown form changes.
		/// </summary>
		private Dictionary<Label, Ability> abilities;
		/// <summary>
		/// Non-null only while a scroll animation runs; its Modifier scales transitionSize into the
		/// strip's pixel offset.
		/// </summary>
		private Duration transition;
		/// <summary>
		/// Pixel distance of the running scroll, a negative or positive multiple of formWidth.
		/// </summary>
		private int transitionSize;
		/// <summary>
		/// Level of the shown form at the last rebuild, so that a level-up of the same form still
		/// refreshes the labels.
		/// </summary>
		private int formLevel;
		private SourceTexture starTexture;
		private SourceTexture lockTexture;
		private AbilityProgressWidget progress;
		private List<Ability> dropDownAbilities;
		/// <summary>
		/// True while UpdateLabels writes slot texts, so the value-changed handler skips equipping.
		/// </summary>
		private bool settingEquippedFormText;
		private string noneString;
		private string emptyAbilityComboText;

		/// <summary>
		/// The forms window: a strip of the known forms' portraits to scroll through, the progress towards the
		/// shown form's next ability, its name, types, size and attribute multipliers on the left, and its
		/// learned abilities and the three ability slots to equip on the right.
		/// </summary>
		public FormsWindow(Player player, Font font, float ptSize, ContentManager content, Color color)
			: base(color, 0, 0, 1, 1)
		{
			const int columnWidth = 220;
			const int equippedSlots = Form.EquipSlots;
			const int learnedRows = 8;

			this.player = player;
			// The strip opens on the imp's own form, which every player knows from the start
			curForm = Player.ImpFormName;
			Font = font;
			FontSize = ptSize != 0f ? ptSize : font.DefaultSize;
			padding = new Padding(8);
			formWidth = 72;
			formHeight = 80;
			noneString = "(none)";
			emptyAbilityComboText = "Empty slot";
			starTexture = Resources.GetTexture("mastery_star");
			lockTexture = Resources.GetTexture("mastery_lock");

			// Two columns plus outer and middle padding: 8 + 440 + 8 + 8 = 464 pixels.
			int width = padding.Left + columnWidth * 2 + padding.Left + padding.Right;
			int lineHeight = font.GetLineSize(FontSize) + 6;

			// The collapse arrows: the left one on the left half of the texture, the right one on the right half.
			var arrows = content.Load<Texture2D>(System.IO.Path.Combine("widgets", "collapse_lr"));
			int arrowSize = arrows.Height;
			// Both arrows are square, with sides equal to the texture height, and the
			// previous-form arrow is centred vertically on the portrait strip.
			btnPrevForm = new ImageWidget(new SourceTexture(arrows, new Rectangle(0, 0, arrowSize, arrowSize)), padding.Left, padding.Top);
			btnPrevForm.SetY(padding.Top + (formHeight - btnPrevForm.Height) / 2);
			btnNextForm = new ImageWidget(new SourceTexture(arrows, new Rectangle(arrowSize, 0, arrowSize, arrowSize)), width - padding.Right - btnPrevForm.Width, btnPrevForm.Y);
			foreach (var button in new[] { btnPrevForm, btnNextForm })
			{
				button.Color = Color.White * 0.67f;
				AddChild(button);
			}
			btnPrevForm.OnClick += btnPrevForm_OnClick;
			btnNextForm.OnClick += btnNextForm_OnClick;
			btnPrevForm.OnMouseOver += btnPrevForm_OnMouseEnter;
			btnPrevForm.OnMouseOut += btnPrevForm_OnMouseLeave;
			btnNextForm.OnMouseOver += btnNextForm_OnMouseEnter;
			btnNextForm.OnMouseOut += btnNextForm_OnMouseLeave;
			OnMouseUp += FormsWindow_OnMouseUp;

			// The progress widget sits below the strip, and both columns start below the progress
			// widget.
			int y = padding.Top + formHeight + padding.Top;
			progress = new AbilityProgressWidget(font, FontSize, padding.Left, y, width - padding.Left - padding.Right);
			AddChild(progress);
			y = progress.Bottom + padding.Top;

			int left = padding.Left;
			int right = padding.Left + columnWidth + padding.Left;

			lblFormName = new Label("", font, FontSize * 1.25f, left, y, columnWidth, lineHeight, Padding.Zero, false, true, false, false);
			AddChild(lblFormName);
			lblType = new Label("", font, FontSize, left, lblFormName.Bottom, columnWidth, lineHeight, Padding.Zero, false, false, true, false);
			AddChild(lblType);
			size = new KeyValueWidget<string>("Size", font, "Size", columnWidth, "", left, lblType.Bottom, new Padding(3), FontSize);
			AddChild(size);
			lblStats = new Label("Attributes", font, FontSize, left, size.Bottom + padding.Top, columnWidth, lineHeight, Padding.Zero, false, true, false, false);
			AddChild(lblStats);

			int attributeY = lblStats.Bottom;
			// Stacks each attribute row under the last by moving attributeY forward. The widget's
			// Name is what attribute_OnShowToolTip passes to GetAttributeByName, so the label text
			// must match the mobile's attribute names.
			KeyValueWidget<string> AddAttribute(string name)
			{
				var widget = new KeyValueWidget<string>(name, font, name, columnWidth, "", left, attributeY, new Padding(3), FontSize);
				widget.ToolTipEnabled = true;
				widget.OnShowToolTip += attribute_OnShowToolTip;
				AddChild(widget);
				attributeY = widget.Bottom;
				return widget;
			}
			strength = AddAttribute("Strength");
			power = AddAttribute("Sorcery");
			focus = AddAttribute("Precision");
			force = AddAttribute("Affliction");
			toughness = AddAttribute("Toughness");
			resistance = AddAttribute("Resistance");
			constitution = AddAttribute("Constitution");
			endurance = AddAttribute("Endurance");
			spirit = AddAttribute("Spirit");

			lblLearned = new Label("Learned abilities", font, FontSize, right, y, columnWidth, lineHeight, Padding.Zero, false, true, false, false);
			AddChild(lblLearned);
			// Leaves room for learnedRows lines of learned-ability labels before the equipped
			// heading.
			lblEquipped = new Label("Equipped abilities", font, FontSize, right, lblLearned.Bottom + learnedRows * lineHeight + padding.Top, columnWidth, lineHeight, Padding.Zero, false, true, false, false);
			AddChild(lblEquipped);

			// One combo per equip slot, with its index in this array used as the slot number.
			equipped = new ComboBox[equippedSlots];
			int comboY = lblEquipped.Bottom;
			for (var i = 0; i < equippedSlots; i++)
			{
				var combo = new ComboBox(font, FontSize, right, comboY, columnWidth, lineHeight);
				combo.ToolTipEnabled = true;
				combo.OnValueChanged += comboBox_OnValueChanged;
				combo.OnShowItems += comboBox_OnShowItems;
				combo.OnShowToolTip += comboBox_OnShowToolTip;
				SetAbilityComboText(combo, emptyAbilityComboText);
				AddChild(combo);
				equipped[i] = combo;
				comboY = combo.Bottom + 2;
			}

			player.OnEquippedFormsChange += player_OnEquippedFormsChange;
			// The window is as tall as the longer of the two columns.
			SetSize(width, Math.Max(attributeY, comboY) + padding.Bottom);
		}

		private void comboBox_OnShowToolTip(Widget source, ToolTip toolTip)
		{
			var combo = source as ComboBox;
			if (combo != null)
			{
				// The combo's position in the equipped array is the slot index into the form's
				// EquippedAbilities.
				var index = equipped.ToList().IndexOf(combo);
				var form = GetCurrentForm();
				if (combo.Text != emptyAbilityComboText)
				{
					UpdateAbilityToolTip(combo.ToolTip, form.EquippedAbilities[index]);
				}
				else
				{
					UpdateAbilityToolTip(combo.ToolTip, null);
				}
			}
		}

		private void abilityLabel_OnShowToolTip(Widget source, ToolTip toolTip)
		{
			var lbl = source as Label;
			if (lbl != null)
			{
				try
				{
					// The tooltip is rebuilt from the dictionary on each show; if the label has no
					// entry, the exception is swallowed and the tooltip keeps its previous
					// content.
					UpdateAbilityToolTip(source.ToolTip, abilities[lbl]);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Explains an attribute's base value for the shown form as meta-attribute value times the
		/// form's multiplier, shown in the row.
		/// </summary>
		private void attribute_OnShowToolTip(Widget source, ToolTip toolTip)
		{
			if (player == null || player.Mobile == null)
			{
				return;
			}
			var lbl = source as KeyValueWidget<string>;
			if (lbl == null)
			{
				toolTip.Title = null;
				toolTip.Text = null;
				return;
			}
			var attrib = player.Mobile.GetAttributeByName(lbl.Name);
			if (attrib == null)
			{
				return;
			}
			toolTip.Title = attrib.Description;
			toolTip.Text = "";
			toolTip.Opacity = Engine.ToolTipOpacity;
			toolTip.Color = Engine.Colors.ToolTipBackground;
			MetaAttribute meta;
			// Each attribute is derived from one of four meta-attributes; names outside this
			// mapping get no formula line.
			switch (attrib.Name)
			{
				case "Strength":
				case "Sorcery":
					meta = player.Mobile.Violence;
					break;
				case "Affliction":
				case "Precision":
					meta = player.Mobile.Cruelty;
					break;
				case "Resistance":
				case "Toughness":
					meta = player.Mobile.Adamancy;
					break;
				case "Constitution":
				case "Endurance":
				case "Spirit":
					meta = player.Mobile.Relentlessness;
					break;
				default:
					meta = null;
					break;
			}
			if (meta == null)
			{
				return;
			}
			if (!toolTip.Text.IsNullOrEmpty())
			{
				toolTip.Text += "\n";
			}
			// Strips the "x " prefix that UpdateLabels writes; for example "x 1.5" gives 1.5, and
			// a meta value of 12 shows "= 18" after Calc.Round of 12 × 1.5.
			var v = Convert.ToDouble(lbl.Value.Substring(2));
			toolTip.Text += "Base value as " + curForm.ToLowerInvariant() + ":\n";
			toolTip.Text += meta + " (" + meta.Name + ") x " + v + " = " + Calc.Round((int) meta * v);
		}

		/// <summary>
		/// A click on a portrait scrolls the strip so that portrait becomes the centre one.
		/// </summary>
		private void FormsWindow_OnMouseUp(Widget source, int x, int y, MouseButton button)
		{
			for (var i = 0; i < numForms; i++)
			{
				var r = new Rectangle((i * formWidth) + formStartX - padding.Left, 0, formWidth, formHeight);
				if (r.Contains(new Point(x, y)))
				{
					// The distance from the centre slot; with 5 slots, clicking slot 4 gives v =
					// -2, so StartScroll(2) moves two forms forward, and clicking the centre slot
					// does nothing.
					var v = (numForms / 2) - i;
					if (v != 0)
					{
						StartScroll(-v);
					}
					break;
				}
			}
		}

		private void player_OnEquippedFormsChange(Player player)
		{
			var form = GetCurrentForm();
			// Only refreshes when the player is the imp and the imp form is shown, because that
			// case reads its multipliers from the live mobile.
			if (player.CurrentForm.FormName == "Imp" && form.FormName == "Imp")
			{
				UpdateLabels(form, true);
			}
		}

		private void SetAbilityComboText(ComboBox widget, string text)
		{
			// The placeholder text is drawn at half brightness so an empty slot reads differently
			// from an equipped ability.
			if (text == emptyAbilityComboText)
			{
				widget.FontColor = Color.White * 0.5f;
			}
			else
			{
				widget.FontColor = Color.White;
			}
			widget.Text = text;
		}

		private void comboBox_OnValueChanged(ComboBox widget, string oldValue, string newValue)
		{
			// Ignores the change from "(none)" to blank text, so no slot is unequipped for it.
			if (oldValue == noneString && string.IsNullOrWhiteSpace(newValue))
			{
				return;
			}
			if (newValue == noneString)
			{
				SetAbilityComboText(widget, emptyAbilityComboText);
			}
			else
			{
				SetAbilityComboText(widget, newValue);
			}
			var index = equipped.ToList().IndexOf(widget);
			var form = GetCurrentForm();
			if (!settingEquippedFormText)
			{
				// The combo shows the ability's display Name, so the ability is found by matching
				// names among the form's abilities and then equipped by its InternalName.
				if (widget.Text != emptyAbilityComboText)
				{
					try
					{
						foreach (var ability in form.Abilities.Values)
						{
							if (ability.Name == widget.Text)
							{
								player.FormEquipAbility(form, index, ability.InternalName, true);
							}
						}
					}
					catch
					{
					}
				}
				else
				{
					// Placeholder text means the slot was cleared, so null unequips it.
					player.FormEquipAbility(form, index, null, true);
				}
			}
		}

		private void comboBox_OnShowItems(ComboBox widget, ref bool cancel)
		{
			// The list is rebuilt on every open from the form's currently unequipped abilities,
			// with "(none)" last for clearing the slot.
			widget.ClearItems();
			var form = GetCurrentForm();
			if (form == null)
			{
				return;
			}
			dropDownAbilities = new List<Ability>();
			foreach (var ability in form.UnequippedAbilities)
			{
				widget.AddItems(new[] { ability.Name });
				dropDownAbilities.Add(ability);
			}
			widget.AddItems(new[] { noneString });
		}

		private void btnPrevForm_OnClick(Widget source)
		{
			StartScroll(-1);
		}

		private void btnNextForm_OnClick(Widget source)
		{
			StartScroll(1);
		}

		/// <summary>
		/// A positive i moves to later forms. For the next form, i = 1 gives transitionSize = -72,
		/// so the strip slides left by one portrait width.
		/// </summary>
		private void StartScroll(int i)
		{
			if (transition != null)
			{
				// A scroll already running is finished at once, so its move is applied before the
				// new one starts.
				EndScroll();
			}
			transition = new Duration(TimeSpan.FromSeconds(0.1), new ExponentialEase(2d, EaseMode.InOut));
			transitionSize = formWidth * -i;
		}

		private void EndScroll()
		{
			transition = null;
			var forms = player.Forms.ToList();
			var index = GetCurrentFormIndex(forms);
			// Converts the pixel distance back into a form count: -72 / 72 = -1, so index - (-1)
			// moves one form forward, then Calc.Wrap is applied with the form count.
			var fi = Calc.Wrap(index - transitionSize / formWidth, forms.Count);
			var form = forms[fi];
			UpdateLabels(form, false);
		}

		public void SetCurrentForm(Form form)
		{
			UpdateLabels(form, true);
		}

		public void UpdateLabels()
		{
			var form = GetCurrentForm();
			UpdateLabels(form, true);
		}

		private void SetTypeLabel(Form form)
		{
			// Every CreatureType except Any and None is a candidate flag, listed in enum order.
			var types = ((CreatureType[]) Enum.GetValues(typeof (CreatureType))).Where(t =>
				t != CreatureType.Any
				&& t != CreatureType.None).ToList();
			var sb = new StringBuilder();
			foreach (var type in types)
			{
				if (form.Type.HasFlag(type))
				{
					if (sb.Length > 0)
					{
						sb.Append(", ");
					}
					sb.Append(type.ToStringInvariant());
				}
			}
			var types2 = sb.ToString();
			// The text is fitted in three stages: full type names, then short names from
			// GetShortType, then the longest prefix with "..." that fits. When truncated, the full
			// text goes to the tooltip.
			if (lblType.Font.CalcWidth(types2, lblType.FontSize != 0f ? lblType.FontSize : lblType.Font.DefaultSize) >= lblType.Width)
			{
				sb.Clear();
				foreach (var type in types)
				{
					if (form.Type.HasFlag(type))
					{
						if (sb.Length > 0)
						{
							sb.Append(", ");
						}
						sb.Append(GetShortType(type));
					}
				}
				types2 = sb.ToString();
			}
			var width = lblType.Font.CalcWidth(types2, lblType.FontSize != 0f ? lblType.FontSize : lblType.Font.DefaultSize);
			if (width >= lblType.Width)
			{
				var best = 0;
				var dots = lblType.Font.CalcWidth("...", lblType.FontSize != 0f ? lblType.FontSize : lblType.Font.DefaultSize);
				// The search starts at half the text length and stops at the first prefix that,
				// together with the dots, reaches the label width.
				for (var i = Math.Max(1, types2.Length / 2); i <= types2.Length; i++)
				{
					var w = lblType.Font.CalcWidth(types2.Substring(0, i), lblType.FontSize != 0f ? lblType.FontSize : lblType.Font.DefaultSize);
					if (w >= (lblType.Width - dots))
					{
						break;
					}
					best = i;
				}
				if (best > 0)
				{
					lblType.Text = types2.Substring(0, best) + "...";
					lblType.ToolTipEnabled = true;
					lblType.ToolTip.Text = types2;
				}
			}
			else
			{
				lblType.Text = types2;
				lblType.ToolTipEnabled = false;
				lblType.ToolTip.Text = "";
				lblType.ResetToolTip();
			}
		}

		private string GetShortType(CreatureType type)
		{
			// Only these three names are shortened; any other type keeps its full name.
			switch (type)
			{
				case CreatureType.Humanoid:
					return "Human";
				case CreatureType.Magical:
					return "Magic";
				case CreatureType.Mechanical:
					return "Mech";
			}
			return type.ToStringInvariant();
		}

		private string AbilityLabelText(Ability ability)
		{
			// Each label has two leading characters, one chosen by whether the ability is targeted
			// or toggled and one by whether it is innate, followed by its name.
			return string.Format("{0}{1} {2}", ability.Targeted || ability.Toggle ? '\uE007' : '\uE009', ability.Innate ? '\uE008' : '\uE010', ability.Name);
		}

		private void UpdateLabels(Form form, bool always = false)
		{
			// Without always, the call returns early unless the form or its level changed, which
			// is how Update can call it every frame.
			if (curForm == form.FormName && formLevel == form.Level && !always)
			{
				return;
			}
			curForm = form.FormName;
			formLevel = form.Level;
			lblFormName.Text = form.DisplayName;
			SetTypeLabel(form);
			size.Value = form.BaseSize.ToStringInvariant();
			// While the player is the imp, the rows show the live mobile's base multipliers
			// instead of the form's stored ones.
			if (curForm == "Imp" && player.Mobile != null && player.Mobile.FormName == "Imp")
			{
				strength.Value = "x " + player.Mobile.Strength.BaseMultiplier;
				power.Value = "x " + player.Mobile.Power.BaseMultiplier;
				focus.Value = "x " + player.Mobile.Focus.BaseMultiplier;
				force.Value = "x " + player.Mobile.Force.BaseMultiplier;
				toughness.Value = "x " + player.Mobile.Toughness.BaseMultiplier;
				resistance.Value = "x " + player.Mobile.Resistance.BaseMultiplier;
				constitution.Value = "x " + player.Mobile.Constitution.BaseMultiplier;
				endurance.Value = "x " + player.Mobile.Endurance.BaseMultiplier;
				spirit.Value = "x " + player.Mobile.Spirit.BaseMultiplier;
			}
			else
			{
				strength.Value = "x " + form.StrengthMultiplier;
				power.Value = "x " + form.PowerMultiplier;
				focus.Value = "x " + form.FocusMultiplier;
				force.Value = "x " + form.ForceMultiplier;
				toughness.Value = "x " + form.ToughnessMultiplier;
				resistance.Value = "x " + form.ResistanceMultiplier;
				constitution.Value = "x " + form.ConstitutionMultiplier;
				endurance.Value = "x " + form.EnduranceMultiplier;
				spirit.Value = "x " + form.SpiritMultiplier;
			}
			if (abilities != null)
			{
				foreach (var lbl in abilities.Keys)
				{
					RemoveChild(lbl);
				}
				abilities.Clear();
			}
			if (abilities == null)
			{
				abilities = new Dictionary<Label, Ability>();
			}
			var y = lblLearned.Bottom;
			// Innate abilities come first (false sorts before true for !Innate), then non-passive
			// before passive.
			foreach (var ability in form.KnownAbilities
				.OrderBy(a => !a.Innate)
				.ThenBy(a => a.Passive))
			{
				var lbl = new Label(
					AbilityLabelText(ability),
					Font,
					FontSize,
					lblLearned.X,
					y
					) { TextPadding = new Padding(3) };
				abilities[lbl] = ability;
				y = lbl.Bottom;
				AddChild(lbl);
				UpdateAbilityToolTip(lbl.ToolTip, ability);
				lbl.OnShowToolTip += abilityLabel_OnShowToolTip;
			}
			// Text is written directly while the flag is set, so comboBox_OnValueChanged does not
			// send these values back to the player as equips.
			settingEquippedFormText = true;
			for (var i = 0; i < Math.Min(form.EquippedAbilities.Length, equipped.Length); i++)
			{
				if (form.EquippedAbilities[i] != null)
				{
					equipped[i].Text = form.EquippedAbilities[i].Name;
				}
				else
				{
					equipped[i].Text = emptyAbilityComboText;
				}
			}
			settingEquippedFormText = false;
		}

		protected virtual void UpdateAbilityToolTip(ToolTip toolTip, Ability ability)
		{
			if (ability == null)
			{
				toolTip.Text = null;
				toolTip.Title = null;
				return;
			}
			// Pointing the ability at the player's mobile makes the tooltip text reflect the
			// player's stats; when there is no mobile, the existing owner is kept.
			ability.Owner = Engine.Player.Mobile ?? ability.Owner;
			toolTip.Title = "";
			if (ability.Innate)
			{
				toolTip.Title = "Innate";
			}
			if (ability.Passive)
			{
				// Titles combine as, for example, "Innate, Toggle" or "Active"; the comma is only
				// added after "Innate".
				toolTip.Title += (ability.Innate ? ", " : "") + (ability.Toggle ? "Toggle" : "Passive");
			}
			else
			{
				toolTip.Title += (ability.Innate ? ", " : "") + "Active";
			}
			toolTip.Text = ability.GetToolTipText(null);
			toolTip.Opacity = Engine.ToolTipOpacity;
			toolTip.Color = Engine.Colors.ToolTipBackground;
		}

		protected override TimeSpan? Update(TimeSpan currentTime)
		{
			// lastTime is the previous update time, so time is the elapsed step fed to the scroll.
			var time = currentTime - lastTime;
			var hadTrans = false;
			if (transition != null)
			{
				transition.AddTime(time);
				if (transition.Ended)
				{
					// EndScroll has already rebuilt the labels for the new form, so the usual
					// refresh below is skipped this frame.
					EndScroll();
					hadTrans = true;
				}
			}
			var forms = player.Forms.ToList();
			var index = GetCurrentFormIndex(forms);
			var form = forms[index];
			if (!hadTrans)
			{
				UpdateLabels(form);
			}
			progress.Ability = form.GetNextAbility();
			progress.Obscured = form.Obscured;
			// The fraction of the way to the next level; for example 30 of 120 experience gives
			// 0.25.
			progress.Progress = (double) form.Experience / form.ExpToLevel;
			// The lock state and message are only set when the form has no next ability to show
			// progress towards.
			if (progress.Ability == null)
			{
				progress.ProgressLocked = form.Locked;
				progress.LockMessage = form.LockMessage;
			}
			return base.Update(currentTime);
		}

		protected override void BeginRender(SpriteBatch batch)
		{
			if (ShowPlasma)
			{
				RenderGlow(this, batch);
			}
			// Immediate sorting with PointClamp sampling draws textures with nearest-neighbour
			// filtering, in call order.
			batch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, null);
		}

		protected Form GetCurrentForm()
		{
			// Returns null when no known form has the name in curForm.
			return player.Forms.Where(f => f.FormName == curForm).FirstOrDefault();
		}

		protected int GetCurrentFormIndex(List<Form> forms)
		{
			var form = forms.Where(f => f.FormName == curForm).FirstOrDefault();
			// Returns -1 when the form is not found, which Render checks before drawing.
			var index = forms.IndexOf(form);
			return index;
		}

		protected override void Render(SpriteBatch batch, int x, int y)
		{
			base.Render(batch, x, y);
			var forms = player.Forms.ToList();
			var index = GetCurrentFormIndex(forms);
			if (index > -1 && forms.Count > 0)
			{
				// The centre slot shows the current form, so slot 0 starts numForms / 2 forms
				// before it.
				var expandedIndex = index - (numForms / 2);
				var offsetX = x + formStartX;
				var transX = 0;
				if (transition != null)
				{
					transX = Calc.Round((double) (transition.Modifier * transitionSize));
				}
				offsetX += transX;
				var eff = new QuadraticEase();
				for (var i = 0; i < numForms; i++)
				{
					var formIndex = Calc.Wrap(expandedIndex + i, forms.Count);
					var formX = offsetX + (i * formWidth);
					var form = forms[formIndex];
					// Centres the portrait in its formWidth × formHeight cell. A 96-pixel-wide
					// portrait gets offR.X = -12, and after intersecting with the cell, the source
					// rectangle starts 12 pixels in, cropping it to 72.
					var offR = new Rectangle((formWidth - form.Portrait.Width) / 2, (formHeight - Math.Min(form.Portrait.Height, formHeight)) / 2, form.Portrait.Width, form.Portrait.Height);
					var viewR = new Rectangle(0, 0, formWidth, formHeight);
					var drawR = Rectangle.Intersect(offR, viewR);
					var opacity = 1f;
					// The slot's centre within the strip, including the scroll offset, drives a
					// fade: ease-in from the left edge to the middle and ease-out towards the
					// right. With 5 slots (360 pixels), slot 0's centre at 36 eases 36 / 180 =
					// 0.2.
					var framePos = i * formWidth + formWidth / 2 + transX;
					if (framePos <= actualBarWidth / 2)
					{
						eff.Mode = EaseMode.In;
						opacity = eff.EaseF(framePos / (double) (actualBarWidth / 2));
					}
					else
					{
						eff.Mode = EaseMode.Out;
						opacity = 1f - eff.EaseF((framePos - (actualBarWidth / 2)) / (double) (actualBarWidth / 2));
					}
					batch.Draw(
						form.Portrait,
						new Vector2(formX + drawR.X, y + drawR.Y + padding.Top),
						new Rectangle(-Math.Min(offR.X, 0), -Math.Min(offR.Y, 0), drawR.Width, drawR.Height),
						Color.White * opacity * Opacity
						);
					// A lock is shown when the form is locked and has nothing left to learn;
					// otherwise a mastered form gets a star, drawn half over the cell's bottom
					// edge.
					var locked = form.Locked && !form.HasUnlearnedAbilities();
					if (form.Mastered || locked)
					{
						batch.Draw(locked? lockTexture : starTexture, new Vector2(formX + (formWidth - starTexture.Width) / 2, y + formHeight - starTexture.Height / 2), Color.White * opacity * Opacity);
					}
				}
			}
		}

		/// <summary>
		/// The number of whole portraits that fit between the arrows, raised to the next odd number
		/// so there is a centre slot. A bar fitting 4 portraits shows 5.
		/// </summary>
		private int numForms
		{
			get
			{
				var n = formBarWidth / formWidth;
				if (n % 2 == 0)
				{
					n++;
				}
				return n;
			}
		}

		private int actualBarWidth
		{
			get
			{
				return numForms * formWidth;
			}
		}

		private int formBarWidth
		{
			get
			{
				return btnNextForm.X - btnPrevForm.Right;
			}
		}

		/// <summary>
		/// Centres the odd-count strip within the space between the arrows.
		/// </summary>
		private int formStartX
		{
			get
			{
				return btnPrevForm.Right + padding.Left + ((formBarWidth - numForms * formWidth) / 2);
			}
		}

		private void btnPrevForm_OnMouseEnter(Widget w, int x, int y)
		{
			btnPrevForm.Color = Color.White;
		}

		/// <summary>
		/// The arrows return to the 0.67 dimming set in the constructor when the pointer leaves.
		/// </summary>
		private void btnPrevForm_OnMouseLeave(Widget w, int x, int y)
		{
			btnPrevForm.Color = Color.White * 0.67f;
		}

		private void btnNextForm_OnMouseEnter(Widget w, int x, int y)
		{
			btnNextForm.Color = Color.White;
		}

		private void btnNextForm_OnMouseLeave(Widget w, int x, int y)
		{
			btnNextForm.Color = Color.White * 0.67f;
		}
	}
}
