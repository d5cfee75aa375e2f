/*
 * Builds the dialog shown when the player's current form is mastered, asking whether to depossess,
 * and lets the player pick up to three extra forms to preview the imp's resulting core attributes.
 * The constructor lays out two labels, three combo boxes seeded from GetBestForms, one key/value
 * row per core attribute and Yes/No buttons, then sizes the window and centers each widget
 * horizontally. Opening a combo box rebuilds its item list from forms not already picked. Choosing
 * an item rewrites the combo text and reruns SetKvWidgetValues so the previews follow the
 * selection. Callers read SelectedForms and listen to OnAccept and OnCancel, which the buttons or
 * Accept and Cancel raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.IO;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using TextureFontLib;
using MidBoss.GUI.TutorialMessages;

namespace MidBoss.GUI
{
    /// <summary>
    /// Represents a Window that allows the player to pick alternate forms before becoming a mastered form.
    /// </summary>
    public class MasterWindow : MidBossWindow, IPrompt
    {
        /// <summary>
        /// Source of the attributes being previewed, the form list offered in the dropdowns and the
        /// cached equips consulted by GetBestForms.
        /// </summary>
        private Player player = null;
        private ButtonWidget btnYes;
        private ButtonWidget btnNo;
        /// <summary>
        /// One row per core attribute, in the order the mobile lists its attributes; values are
        /// rewritten by SetKvWidgetValues.
        /// </summary>
        private List<KeyValueWidget<string>> kvWidgets;
        private List<ComboBox> dropdowns;
        /// <summary>
        /// Appended as the last item of every dropdown; picking it puts the combo back to the
        /// placeholder text.
        /// </summary>
        private string noneString = "None";
        /// <summary>
        /// Placeholder shown in a combo with no form; SetFormComboText draws it dimmed so it reads
        /// differently from a real form name.
        /// </summary>
        private string emptyFormComboText = "(click to pick form)";
        /// <summary>
        /// Reused by SelectedForms to drop duplicates; it is cleared each time an enumeration
        /// starts, so two enumerations running at once would share it.
        /// </summary>
        private HashSet<Form> uniqueForms = new HashSet<Form>();

        /// <summary>
        /// Handles clicks of the Yes button.
        /// </summary>
        public event ClickEventHandler OnAccept;

        /// <summary>
        /// Handles clicks of the No button.
        /// </summary>
        public event ClickEventHandler OnCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterWindow"/> class.
        /// </summary>
        public MasterWindow(Font font, float ptSize, Player player, string text = null)
            : base(Color.Black, 0, 0, 1, 1, 0.66f)
        {
            EnforceClipping = false;
            Font = font;
            FontSize = ptSize;
            // The same 8 pixel padding sets the window margin and, whole or halved, the vertical
            // gaps between rows.
            var padding = new Padding(8);
            this.player = player;
            SetPadding(padding);
            int maxWidth = 0;
            string s;
            Galsavel.Framework.Xna.GUI.Widgets.Label label, label2;
            Point pt;

            // With no caller text the heading names the mobile, lowercased, and asks about
            // depossessing.
            s = text ?? string.Format("Mastered {0}, depossess?", player.Mobile.DisplayName.ToLowerInvariant());
            pt = Font.CalcDimensions(s, FontSize, true, false);
            // The heading is never narrower than 275 pixels; a measured width of 180 becomes 275,
            // and this width is also the wrap width for the second label.
            pt.X = Math.Max(pt.X, 275);
            label = new Galsavel.Framework.Xna.GUI.Widgets.Label(s, Font, 0, 0, pt.X, pt.Y, true)
            {
                WordWrap = true,
                TextAlign = TextAlign.Center,
                TextPadding = Padding.Zero,
                EnforceClipping = false
            };
            AddChild(label);
            maxWidth = Math.Max(maxWidth, label.Width);

            int w;
            s = "Your stats as the imp with these forms equipped would be:";
            w = pt.X;
            // Measuring with the heading width as the limit makes the explanatory line wrap to the
            // same column as the heading above it.
            pt = Font.CalcDimensions(s, FontSize, true, false, w);
            label2 = new Galsavel.Framework.Xna.GUI.Widgets.Label(s, Font, 0, label.Bottom + padding.Top, pt.X, pt.Y, false)
            {
                WordWrap = true,
                TextAlign = TextAlign.Center,
                TextPadding = Padding.Zero,
                EnforceClipping = false
            };
            AddChild(label2);
            maxWidth = Math.Max(maxWidth, label2.Width);

            // A snapshot of the mobile's attributes; only CoreAttribute entries get a row below.
            var attribs = player.Mobile.Attributes.ToList();

            var e = Spawner.InstanceEntity("Imp");
            // Index 0 of this list is skipped when seeding the dropdowns, because the combination
            // search puts the Imp form there; slots 1 to 3 fill the three combos.
            var forms = GetBestForms();

            #region form dropdowns
            dropdowns = new List<ComboBox>();

            ComboBox cb;
            for (int i = 0; i < 3; i++)
            {
                // Each combo sits under the last child added; the first one gets the full top
                // padding and the others half, so gaps of 8 then 4 pixels, and its height is one
                // and a half lines.
                cb = new ComboBox(Font, FontSize, 0, Children.Last().Bottom + (i == 0 ? padding.Top : padding.Top / 2), 200, (Font.GetLineSize(false) * 1.5f).Round());
                // With four forms all three combos get a name; with two, only the first does and
                // the other two show the placeholder.
                if (i + 1 < forms.Count)
                {
                    // Mastered forms get the prefix character, which GetFormName strips again
                    // before any lookup by name.
                    SetFormComboText(cb, (forms[i + 1].Mastered ? '\uE006'.ToStringInvariant() : "") + forms[i + 1].DisplayName);
                }
                else
                {
                    SetFormComboText(cb, emptyFormComboText);
                }

                AddChild(cb);
                // Items are not filled now; each opening rebuilds them so forms picked elsewhere
                // are left out.
                cb.OnShowItems += dropdown_OnShowItems;
                cb.OnValueChanged += dropdown_OnValueChanged;
                dropdowns.Add(cb);
            }
            #endregion

            #region attributes results
            kvWidgets = new List<KeyValueWidget<string>>();
            // Rows start half of padding.Y below the last dropdown and are laid out with y, not
            // with Children, because they are added as children only after their width is known.
            int y = Children.Last().Bottom + padding.Y / 2;

            for (int i = 0; i < attribs.Count; i++)
            {
                if (attribs[i] is CoreAttribute)
                {
                    #region attrib highlight
                    // Attributes are grouped into four color families; a core attribute not named
                    // here gets no color code and shows its plain name.
                    ControlCode? highlight = null;
                    switch (attribs[i].Name)
                    {
                        case "Strength":
                        case "Sorcery":
                            highlight = ControlCode.FromColor(Engine.Colors.ViolenceText);
                            break;
                        case "Precision":
                        case "Affliction":
                            highlight = ControlCode.FromColor(Engine.Colors.CrueltyText);
                            break;
                        case "Toughness":
                        case "Resistance":
                            highlight = ControlCode.FromColor(Engine.Colors.AdamancyText);
                            break;
                        case "Endurance":
                        case "Constitution":
                        case "Spirit":
                            highlight = ControlCode.FromColor(Engine.Colors.RelentlessText);
                            break;
                    }

                    string attribName = attribs[i].Name;
                    if (highlight.HasValue)
                    {
                        // The name is wrapped in a color code and closed with the parameterless
                        // code so the color does not run into the value text.
                        attribName = highlight.Value + attribName + ControlCode.FromColor();
                    }
                    #endregion

                    // Rows start at 200 pixels wide with "???" as the value until
                    // SetKvWidgetValues writes the real preview.
                    KeyValueWidget<string> widget = new KeyValueWidget<string>(Font, attribName, 200, "???", 0, y);
                    // Rows are spaced by 1.2 line heights, rounded up to whole pixels.
                    y += (Font.GetLineSize(false) * 1.2f).Ceiling();
                    maxWidth = Math.Max(maxWidth, widget.Width);
                    widget.ToolTip.Text = attribs[i].Description;
                    widget.ToolTip.Opacity = Engine.ToolTipOpacity;
                    widget.ToolTip.Color = Engine.Colors.ToolTipBackground;
                    kvWidgets.Add(widget);
                }
            }

            // Fills every row and returns the widest key plus value text, which can widen the
            // window.
            int maxKvTextWidth = SetKvWidgetValues();
            maxWidth = Math.Max(maxWidth, maxKvTextWidth);
            #endregion

            #region buttons
            // Yes sits half of padding.Y below the last row, so at least one core attribute row is
            // expected here.
            btnYes = new ButtonWidget("Yes", Font, FontSize, 0, kvWidgets[kvWidgets.Count - 1].Bottom + padding.Y / 2, 50, Font.GetLineSize(FontSize * 1.66f));
            btnYes.OnClick += new ClickEventHandler(btnYes_OnClick);
            AddChild(btnYes);

            // No takes the same y, width and height as Yes so the pair lines up.
            btnNo = new ButtonWidget("No", Font, FontSize, 0, btnYes.Y, btnYes.Width, btnYes.Height);
            btnNo.OnClick += new ClickEventHandler(btnNo_OnClick);
            AddChild(btnNo);

            // The buttons stand side by side with a gap of half padding.X, which bounds the window
            // width from below.
            maxWidth = Math.Max(maxWidth, btnYes.Width + padding.X / 2 + btnNo.Width);

            SetHeight(btnYes.Bottom + padding.Y);
            // The window is never narrower than half its height.
            maxWidth = Math.Max(maxWidth, Height / 2);
            #endregion

            SetWidth(maxWidth + padding.X);

            #region correct horizontal alignment
            /* Center each widget to the width of the window */
            label.SetX((maxWidth - label.Width) / 2);
            // Centering uses the content width, not the window width: with maxWidth 300 and a 275
            // pixel label, x is 12.
            label2.SetX((maxWidth - label2.Width) / 2);
            // The two buttons straddle the center line, Yes ending padding.X/4 left of it and No
            // starting padding.X/4 right of it, for a total gap of padding.X/2.
            btnYes.SetX((maxWidth / 2) - (padding.X / 4) - btnYes.Width);
            btnNo.SetX((maxWidth / 2) + (padding.X / 4));

            foreach (var widget in kvWidgets)
            {
                // Every row gets the same width, the widest measured text but never below 200, so
                // the rows form one aligned column.
                int widthOfWidget = Math.Max(maxKvTextWidth, 200);
                widget.SetWidth(widthOfWidget);
                widget.SetX((maxWidth - widthOfWidget) / 2);
                // Rows join the window only now, after their final width and x are set.
                AddChild(widget);
            }

            foreach (var dropdown in dropdowns)
            {
                dropdown.SetX((maxWidth - dropdown.Width) / 2);
            }
            #endregion
        }

        /// <summary>
        /// Gets the selected forms from the dropdown boxes.
        /// </summary>
        public IEnumerable<Form> SelectedForms
        {
            get
            {
                // Clearing happens when enumeration begins, since this is an iterator; a form
                // chosen in two dropdowns is yielded only once.
                uniqueForms.Clear();
                foreach (var dropdown in dropdowns)
                {
                    // The prefix character is stripped before the lookup, because lookups go by
                    // the form's display name.
                    var formName = GetFormNameFromWidget(dropdown);
                    var form = player.GetFormByDisplayName(formName);
                    if (uniqueForms.Add(form))
                        yield return form;
                }
            }
        }

        /// <summary>
        /// Evaluates the forms selected in the dropdowns and returns the size of the largest string value set (in pixels).
        /// </summary>
        private int SetKvWidgetValues()
        {
            int width = 0;
            // Dropdowns whose text finds no form, such as the placeholder, add nothing to the
            // candidate list.
            var formList = new List<Form>();
            foreach (var dropdown in dropdowns)
            {
                var formName = GetFormNameFromWidget(dropdown);
                var form = player.GetFormByDisplayName(formName);
                if (form != null)
                    formList.Add(form);
            }
            // Appending the Imp form gives each query below a candidate, so First has something to
            // return as long as this lookup yields the form named Imp.
            formList.Add(this.player.GetFormByDisplayName("Imp"));

            var attribs = player.Mobile.Attributes.ToList();
            for (int i = 0; i < attribs.Count; i++)
            {
                if (attribs[i] is CoreAttribute)
                {
                    double multiply;
                    switch (attribs[i].Name)
                    {
                        case "Strength":
                            // Each stat takes the highest multiplier among the Imp and the
                            // mastered forms listed; unmastered forms are ignored. With Imp 1.0,
                            // mastered A 1.3 and unmastered B 1.8, Strength uses 1.3.
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.StrengthMultiplier)
                                .Select(f => f.StrengthMultiplier)
                                .First();
                            break;
                        case "Sorcery":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.PowerMultiplier)
                                .Select(f => f.PowerMultiplier)
                                .First();
                            break;
                        case "Precision":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.FocusMultiplier)
                                .Select(f => f.FocusMultiplier)
                                .First();
                            break;
                        case "Affliction":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.ForceMultiplier)
                                .Select(f => f.ForceMultiplier)
                                .First();
                            break;
                        case "Toughness":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.ToughnessMultiplier)
                                .Select(f => f.ToughnessMultiplier)
                                .First();
                            break;
                        case "Resistance":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.ResistanceMultiplier)
                                .Select(f => f.ResistanceMultiplier)
                                .First();
                            break;
                        case "Endurance":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.EnduranceMultiplier)
                                .Select(f => f.EnduranceMultiplier)
                                .First();
                            break;
                        case "Constitution":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.ConstitutionMultiplier)
                                .Select(f => f.ConstitutionMultiplier)
                                .First();
                            break;
                        case "Spirit":
                            multiply = formList
                                .Where(f => f.FormName == "Imp" || f.Mastered)
                                .OrderByDescending(f => f.SpiritMultiplier)
                                .Select(f => f.SpiritMultiplier)
                                .First();
                            break;
                        default:
                            // Any core attribute whose name has no case here throws instead of
                            // being previewed.
                            throw new NotImplementedException("Unidentified core attribute in master window");
                    }

                    // The preview compares the attribute's unmodified value with its base value
                    // scaled by the chosen multiplier, rounded to an integer; base 10 with
                    // multiplier 1.3 gives 13.
                    int currentValue = (attribs[i] as CoreAttribute).UnmodifiedValue;
                    int f2value = (attribs[i].BaseValue * multiply).Round();

                    string updatedValue;
                    // A rise is drawn in the increased color and a fall in the decreased color; an
                    // equal value is shown with no color codes.
                    if (currentValue < f2value)
                    {
                        updatedValue = currentValue + " ->  " + ControlCode.FromColor(Engine.Colors.IncreasedAttribute) + f2value + ControlCode.FromColor();
                    }
                    else if (currentValue > f2value)
                    {
                        updatedValue = currentValue + " ->  " + ControlCode.FromColor(Engine.Colors.DecreasedAttribute) + f2value + ControlCode.FromColor();
                    }
                    else
                    {
                        updatedValue = currentValue + " ->  " + f2value;
                    }
                    kvWidgets[i].Value = updatedValue;

                    // Width is measured at the font's default size for key and value, plus 20
                    // pixels of slack, and the maximum over all rows is kept.
                    var newWidth = Font.CalcWidth(kvWidgets[i].Key, Font.DefaultSize, kvWidgets[i].KeyBold, kvWidgets[i].KeyItalic) +
                        Font.CalcWidth(kvWidgets[i].Value, Font.DefaultSize, kvWidgets[i].ValueBold, kvWidgets[i].ValueItalic) +
                        20;
                    width = Math.Max(width, newWidth);
                }
            }

            // The constructor uses this width for layout; the value-changed handler discards it,
            // so the window keeps its size when the selection changes.
            return width;
        }

        /// <summary>
        /// Returns the name of the form in the specified combo box without the favorite prefix character (if present).
        /// </summary>
        private string GetFormNameFromWidget(ComboBox widget)
        {
            // Combo text may carry the mastered prefix, so it is stripped before being used as a
            // name.
            return GetFormName(widget.Text);
        }

        /// <summary>
        /// Returns the name of the form without the favorite prefix character (if present).
        /// </summary>
        private string GetFormName(string name)
        {
            // Only one leading prefix character is removed; a name without it is returned
            // unchanged.
            if (name.StartsWith('\uE006'.ToStringInvariant()))
            {
                return name.Substring(1);
            }

            return name;
        }

        /// <summary>
        /// Sets the widget text to the specified string, which can be control codes.
        /// </summary>
        private void SetFormComboText(ComboBox widget, string text)
        {
            if (text == emptyFormComboText)
            {
                // Multiplying by 0.5 scales every channel of the color, alpha included, which dims
                // the placeholder.
                widget.FontColor = Color.White * 0.5f;
            }
            else
            {
                widget.FontColor = Color.White;
            }

            widget.Text = text;
        }

        /// <summary>
        /// Handles changes in the form drop down boxes.
        /// </summary>
        private void dropdown_OnValueChanged(ComboBox widget, string oldValue, string newValue)
        {
            // Picking the None item never stores "None" as the text; the combo returns to the
            // placeholder, which finds no form.
            if (newValue == noneString)
            {
                SetFormComboText(widget, emptyFormComboText);
            }
            else
            {
                SetFormComboText(widget, newValue);
            }

            // Recomputes every row from all three combos, not just the one that changed.
            SetKvWidgetValues();
        }

        /// <summary>
        /// Handles filling in the available forms in drop down boxes.
        /// </summary>
        private void dropdown_OnShowItems(ComboBox widget, ref bool cancel)
        {
            // The list is rebuilt on each opening so it reflects the current picks in every combo.
            widget.ClearItems();
            // The Imp is never offered, since SetKvWidgetValues always counts it.
            var otherForms = new List<string> { "Imp" };

            // collect the forms already picked in any dropdown so they are not offered again
            foreach (var item in dropdowns)
            {
                // Texts of all combos, this one included, are excluded, so the current pick is not
                // offered again; the prefix is stripped so the text matches a display name.
                if (!item.Text.IsNullOrEmpty())
                {
                    if (item.Text.StartsWith('\uE006'.ToStringInvariant()))
                        otherForms.Add(item.Text.Substring(1));
                    else
                        otherForms.Add(item.Text);
                }
            }

            // Opening any form dropdown turns off the equip-form tutorial reminder.
            Tutorial.GetMessage<EquipFormMessage>().SetReminder(false);
            foreach (var item in player.Forms.Where(f => !otherForms.Contains(f.DisplayName)))
            {
                // Offered items carry the mastered prefix the same way the seeded combo texts do.
                widget.AddItems((item.Mastered ? '\uE006'.ToStringInvariant() : "") + item.DisplayName);
            }
            // None is always the last item, even when no forms remain to offer.
            widget.AddItems(noneString);
        }

        /// <summary>
        /// Raises the <see cref="OnAccept"/> event.
        /// </summary>
        private void btnYes_OnClick(Widget source)
        {
            // Listeners receive the window itself, not the button that was clicked.
            if (OnAccept != null)
                OnAccept(this);
        }

        /// <summary>
        /// Raises the <see cref="OnCancel"/> event.
        /// </summary>
        private void btnNo_OnClick(Widget source)
        {
            if (OnCancel != null)
                OnCancel(this);
        }

        /// <summary>
        /// Raises the <see cref="OnAccept"/> event.
        /// </summary>
        public void Accept()
        {
            // The source argument is not read by the handler, so null is enough here.
            btnYes_OnClick(null);
        }

        /// <summary>
        /// Raises the <see cref="OnCancel"/> event.
        /// </summary>
        public void Cancel()
        {
            // Same path as clicking No, so keyboard or prompt callers and mouse clicks behave
            // alike.
            btnNo_OnClick(null);
        }

        /// <summary>
        /// Centers the window on the screen.
        /// </summary>
        public void Center()
        {
            // Integer division; an odd leftover pixel falls on the right and bottom.
            SetPosition((GuiManager.ScreenWidth - Width) / 2, (GuiManager.ScreenHeight - Height) / 2);
        }

        #region helper methods for evaluating cached forms
        private List<Form> GetBestForms()
        {
            //determine the up to 4 forms with the highest multiplier sum
            List<Form> bestForms = new List<Form>();
            // Replaced at once by the imp's own multiplier sum, which every combination must match
            // or beat to be recorded.
            double topmult = 0;
            int stage = 0; // for debugging purposes only
            bool switchedBestFormsDueToCached = false; // for debugging purposes only
            try
            {
                // Only mastered forms other than the Imp take part in the search.
                var masteredForms = player.Forms.Where(f => f.FormName != "Imp" && f.Mastered).ToList();
                // Baseline is the sum of the mobile's nine current multipliers; if no combination
                // reaches it, bestForms stays empty and only cached equips fill it later.
                double imp = (player.Mobile.StrengthMultiplier +
                    player.Mobile.PowerMultiplier +
                    player.Mobile.FocusMultiplier +
                    player.Mobile.ForceMultiplier +
                    player.Mobile.ToughnessMultiplier +
                    player.Mobile.ResistanceMultiplier +
                    player.Mobile.EnduranceMultiplier +
                    player.Mobile.ConstitutionMultiplier +
                    player.Mobile.SpiritMultiplier);
                topmult = imp;

                var impForm = player.GetForm("Imp");
                double formMultiplierSum;
                stage++;
                // With three or more mastered forms every ordered triple of distinct forms is
                // tried; with exactly two, both ordered pairs; with one, that form alone. Since
                // sums ignore order and ties replace, the last tying order wins: with A and B the
                // result is Imp, B, A.
                foreach (var front in masteredForms)
                {
                    var curForms = masteredForms.Where(_f => _f != front).ToList();
                    if (curForms.Count > 0)
                    {
                        foreach (var mid in curForms)
                        {
                            var fronts = masteredForms.Where(_f => _f != front && _f != mid).ToList();
                            if (fronts.Count > 0)
                            {
                                foreach (var back in fronts)
                                {
                                    // Each stat counts only its best multiplier among the forms
                                    // given, so this is the total of per-stat maxima.
                                    formMultiplierSum = GetMultipliers(impForm, front, mid, back);
                                    if (formMultiplierSum >= topmult)
                                    {
                                        topmult = formMultiplierSum;
                                        bestForms.Clear();
                                        bestForms.Add(impForm);
                                        bestForms.Add(front);
                                        bestForms.Add(mid);
                                        bestForms.Add(back);
                                    }
                                }
                            }
                            else
                            {
                                formMultiplierSum = GetMultipliers(impForm, front, mid);
                                if (formMultiplierSum >= topmult)
                                {
                                    topmult = formMultiplierSum;
                                    bestForms.Clear();
                                    bestForms.Add(impForm);
                                    bestForms.Add(front);
                                    bestForms.Add(mid);
                                }
                            }
                        }
                    }
                    else
                    {
                        formMultiplierSum = GetMultipliers(impForm, front);
                        if (formMultiplierSum >= topmult)
                        {
                            topmult = formMultiplierSum;
                            bestForms.Clear();
                            bestForms.Add(impForm);
                            bestForms.Add(front);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //suppress exception if not in debug mode
                if (Engine.Debug) throw;

                Log.WriteLine(LogType.Error, $"An exception occurred in GetBestForms() when determining bestForms. Information: stage={stage}");
                Log.WriteException(LogType.Error, e);
                return new List<Form>();
            }

            // handle cached equips
            List<Form> cachedEquips;
            bool[] cachedItemEquipped;

            try
            {
                stage++;
                // Cached Imp equips, dropping nulls, the Imp itself and forms already chosen; a
                // missing cache gives an empty list.
                cachedEquips = player.GetCachedFormEquips("Imp")?.Where(f => f != null && f.FormName != "Imp" && !bestForms.Contains(f))?.ToList() ?? new List<Form>();

                stage++;
                var curForm = player.CurrentForm;
                // The current form becomes a candidate too when it is neither cached nor already
                // chosen.
                if (!cachedEquips.Contains(curForm) && !bestForms.Contains(curForm))
                    cachedEquips.Add(curForm); //add current form to be considered if it's not already cached or in best forms

                stage++;
                // One flag per slot marks forms that must stay; slot 0 starts flagged so it is
                // never swapped out.
                cachedItemEquipped = new bool[] { true, false, false, false }; // this is the index corelating to if the item was already equipped on this form or not (the Imp will not have any cached items, so it can always be assigned as the cached form: true)

                // The search yields at most four forms, so this cap only keeps the four-slot flag
                // array in range.
                bestForms = bestForms.Take(4).ToList(); //we only want 4 items to choose from max

                // assign cached item before anything else, as we know it's cached
                stage++;
                // Free slots are filled with cached forms in order and flagged to stay: with Imp
                // and A chosen and cached C, D, E, slots 2 and 3 take C and D and E is left over.
                while (cachedEquips.Count > 0)
                {
                    if (bestForms.Count >= 4)
                        break;
                    cachedItemEquipped[bestForms.Count] = true;
                    bestForms.Add(cachedEquips[0]);
                    cachedEquips.RemoveAt(0);
                }

                // we don't want to re-add it, will confuse the best forms evaluation
                stage++;
                // The current form is dropped from the leftovers so it is not also tried as a
                // replacement.
                cachedEquips.Remove(curForm);

                // evaluate replacing a form with the cached form, if it's better
                stage++;
                // Each leftover cached form tries each unflagged slot from 1 up on a copy of the
                // list; the first copy whose total reaches topmult replaces the list, flags that
                // slot and stops that form's search.
                foreach (var cachedEquip in cachedEquips)
                {
                    for (int i = 1; i < bestForms.Count; i++)
                    {
                        if (!cachedItemEquipped[i])
                        {
                            var curForms = bestForms.ToArray(); //create a non-referenced array
                            curForms[i] = cachedEquip;
                            double mult = GetMultipliers(curForms);
                            // An unmastered cached form adds 0 to every stat, so it wins only when
                            // removing the replaced form leaves the total unchanged.
                            if (mult >= topmult) //use >= so cached forms win ties
                            {
                                switchedBestFormsDueToCached = true;
                                topmult = mult;
                                bestForms = curForms.ToList();
                                cachedItemEquipped[i] = true; // assigned to a cached item, retain.
                                break; // only switch out one item per cached form
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //suppress exception if not in debug mode
                if (Engine.Debug) throw;

                // Outside debug builds a failure here is logged and the forms gathered so far are
                // still returned.
                Log.WriteLine(LogType.Error, $"An exception occurred in GetBestForms() when determining cachedForms. Information: stage={stage}, switchedBestFormsDueToCached={switchedBestFormsDueToCached}");
                Log.WriteException(LogType.Error, e);
            }

            // return at most 4 forms
            bestForms = bestForms == null ? new List<Form>() : bestForms.Take(4).ToList();
            return bestForms;
        }

        private double GetMultipliers(params Form[] forms)
        {
            // Each array holds one stat's multiplier from every non-null form; Calc.Max of each is
            // summed. With Imp at Strength 1.0, Power 1.0 and A at 1.5, 0.8, Strength counts 1.5
            // and Power 1.0.
            double[] strs = GetMultipliers(forms, form => form.StrengthMultiplier);
            double[] pows = GetMultipliers(forms, form => form.PowerMultiplier);
            double[] focs = GetMultipliers(forms, form => form.FocusMultiplier);
            double[] fors = GetMultipliers(forms, form => form.ForceMultiplier);
            double[] toucs = GetMultipliers(forms, form => form.ToughnessMultiplier);
            double[] ress = GetMultipliers(forms, form => form.ResistanceMultiplier);
            double[] conss = GetMultipliers(forms, form => form.ConstitutionMultiplier);
            double[] enduss = GetMultipliers(forms, form => form.EnduranceMultiplier);
            double[] spris = GetMultipliers(forms, form => form.SpiritMultiplier);
            return Calc.Max(strs) + Calc.Max(pows) + Calc.Max(focs) + Calc.Max(fors) + Calc.Max(toucs) + Calc.Max(ress) + Calc.Max(conss) + Calc.Max(enduss) + Calc.Max(spris);
        }

        private double[] GetMultipliers(Form[] forms, Func<Form, double> mult)
        {
            // Null entries are skipped and any form that is neither the Imp nor mastered
            // contributes 0, matching the filter SetKvWidgetValues uses for its previews.
            return forms.Where(f => f != null).Select(f => f.FormName == "Imp" || f.Mastered ? mult(f) : 0d).ToArray();
        }
        #endregion
    }
}
