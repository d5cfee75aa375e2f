/*
 * Builds and refreshes the player's status window. Four meta attribute widgets across the top have
 * +/- buttons that move points between the player's StatPoints and the attributes' base values.
 * Below them, three columns of key/value rows show core attributes, level and form progress, and
 * combat stats. The constructor stacks each row under the previous one and then sizes the window
 * to fit. Each Update calls UpdateStats, which writes formatted values into named rows and copies
 * equip-stat rows into the mirror widgets returned by GetEquipStats. Commit fixes the spent points
 * so they can no longer be refunded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI.TutorialMessages;
using MidBoss.PC;
using TextureFontLib;
using Widgets = Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    /// <summary>
    /// The layout is fixed in the constructor; afterwards only row values and button visibility
    /// change.
    /// </summary>
    public class StatusMenu : MidBossWindow
    {
        /// <summary>
        /// Player whose stats are shown and whose StatPoints and meta base values the +/- buttons
        /// change. The button handlers and CheckMetaButtons read it without a null check, so it
        /// must be assigned before the window is enabled.
        /// </summary>
        private Player target;
        /// <summary>
        /// Each column is a plain Widget whose children are KeyValueWidgets stacked top to bottom;
        /// its height is set from its last child once all rows are added.
        /// </summary>
        private Widget statsContainer;
        private Widget miscContainer;
        private Widget levelContainer;
        /// <summary>
        /// Handlers compare the event source by reference against these fields, while UpdateStats
        /// finds the same widgets through NamedChildren by their names.
        /// </summary>
        private MetaAttributeWidget violence;
        private MetaAttributeWidget cruelty;
        private MetaAttributeWidget relentlessness;
        private MetaAttributeWidget adamancy;
        /// <summary>
        /// Second copies of the rows added with isEquipStat, keyed by row name. They are not placed
        /// in any container here, and SetNamedStat keeps their values equal to the visible rows.
        /// </summary>
        private Dictionary<string, Widget> equipStats;

        /// <summary>
        /// The status window: the four meta attributes (with buttons to spend stat points) across the top,
        /// and below them the core attributes, the level and form progress, and the combat stats.
        /// </summary>
        public StatusMenu(Color color)
            : base(color, 0, 0, 1, 1)
        {
            // Used as the gap between widgets and as the margin around the window's edge.
            const int padding = 8;
            const int columnWidth = 200;

            equipStats = new Dictionary<string, Widget>();

            // AddMeta spaces the four widgets horizontally by index; if a widget were 150 wide, x
            // would be 8, 166, 324 and 482.
            violence = AddMeta("Violence", Engine.Colors.ViolenceWidget, "status_enrage", 0, padding);
            cruelty = AddMeta("Cruelty", Engine.Colors.CrueltyWidget, "status_torment", 1, padding);
            relentlessness = AddMeta("Relentlessness", Engine.Colors.RelentlessWidget, "status_regeneration", 2, padding);
            adamancy = AddMeta("Adamancy", Engine.Colors.AdamancyWidget, "status_tough", 3, padding);

            // All three columns start at the same y, just below the meta row.
            int top = violence.Bottom + padding;

            statsContainer = new Widget(padding, top, columnWidth, 1);
            // These texts are also the row names, and widget_OnShowToolTip passes the row name to
            // GetAttributeByName.
            foreach (var name in new[] { "Strength", "Sorcery", "Precision", "Affliction", "Toughness", "Resistance", "Constitution", "Endurance", "Spirit" })
            {
                AddToContainer(statsContainer, name, hasToolTip: true);
            }

            // With padding 8 and width 200, the stats column spans x 8 to 208, so this column
            // starts at 216 and the next at 424.
            levelContainer = new Widget(statsContainer.Right + padding, top, columnWidth, 1);
            // Rows given an explicit name are keyed by that name in NamedChildren and
            // SetNamedStat, not by the label shown.
            WithToolTip(AddToContainer(levelContainer, "Level", name: "Level"), levels_OnShowToolTip);
            WithToolTip(AddToContainer(levelContainer, "Experience", name: "Exp"), exp_OnShowToolTip);
            AddToContainer(levelContainer, "Next level", name: "ExpToLevel");
            AddToContainer(levelContainer, "Stat points", name: "StatPoints");
            // yPadding leaves an extra gap above this row to separate the form rows from the level
            // rows; the Turn row uses it the same way.
            AddToContainer(levelContainer, "Form", name: "Form", yPadding: padding);
            WithToolTip(AddToContainer(levelContainer, "Form points", name: "FormPts"), formExp_OnShowToolTip);
            AddToContainer(levelContainer, "Next form level", name: "FormPtsToLevel");
            WithToolTip(AddToContainer(levelContainer, "Turn", name: "Turn", yPadding: padding), turn_OnShowToolTip);

            miscContainer = new Widget(levelContainer.Right + padding, top, columnWidth, 1);
            // "Dam" is handled as a special case in widget_OnShowToolTip; isEquipStat also creates
            // a mirror row in equipStats.
            AddToContainer(miscContainer, "Damage", name: "Dam", hasToolTip: true, isEquipStat: true);
            WithToolTip(AddToContainer(miscContainer, "Critical", name: "Critical", isEquipStat: true), crit_OnShowToolTip);
            AddToContainer(miscContainer, "Size", name: "Size");
            AddToContainer(miscContainer, "Accuracy", hasToolTip: true, isEquipStat: true);
            AddToContainer(miscContainer, "Evasion", hasToolTip: true, isEquipStat: true);
            AddToContainer(miscContainer, "Stealth", hasToolTip: true, isEquipStat: true);
            AddToContainer(miscContainer, "Speed", hasToolTip: true, isEquipStat: true);
            // The two DR row names are matched by string in widget_OnShowToolTip, so renaming them
            // changes which tooltip appears.
            AddToContainer(miscContainer, "Physical DR", hasToolTip: true, isEquipStat: true);
            AddToContainer(miscContainer, "Magical DR", hasToolTip: true, isEquipStat: true);

            // Containers are sized and attached only after all their rows exist. Each container
            // needs at least one child, because the last child is indexed directly.
            foreach (var container in new[] { statsContainer, levelContainer, miscContainer })
            {
                // Rows are stacked, so the last child's Bottom is the column's full content
                // height.
                var last = container.Children[container.Children.Count - 1];
                container.SetSize(container.Width, last.Bottom);
                AddChild(container);
            }

            // The window is as wide as the further of the last column and the last meta widget,
            // and as tall as the tallest column, plus a trailing margin on each.
            int width = Math.Max(miscContainer.Right, adamancy.Right) + padding;
            int height = Math.Max(Math.Max(statsContainer.Bottom, levelContainer.Bottom), miscContainer.Bottom) + padding;
            SetSize(width, height);
        }

        /// <summary>
        /// Attaches a dedicated tooltip handler instead of the shared widget_OnShowToolTip.
        /// </summary>
        private static void WithToolTip(Widget widget, ShowToolTipHandler handler)
        {
            widget.ToolTipEnabled = true;
            widget.OnShowToolTip += handler;
        }

        /// <summary>
        /// The widget's name and text are both the given name, which is what lets UpdateStats find
        /// it through NamedChildren. X is set after construction because it depends on the widget's
        /// own width.
        /// </summary>
        private MetaAttributeWidget AddMeta(string name, Color color, string texture, int index, int padding)
        {
            var widget = new MetaAttributeWidget(name, name, color, 0, padding, Resources.GetTexture(texture));
            widget.SetX(padding + index * (widget.Width + padding));
            widget.OnIncrease += meta_OnIncrease;
            widget.OnDecrease += meta_OnDecrease;
            AddChild(widget);
            return widget;
        }

        /// <summary>
        /// Lazily yields the mirror widgets in the dictionary's enumeration order.
        /// </summary>
        public IEnumerable<Widget> GetEquipStats()
        {
            foreach (var widget in equipStats.Values)
            {
                yield return widget;
            }
        }

        /// <summary>
        /// Refunds one point only while the widget's Value is above MinValue, which Commit raises
        /// to the current value. Example: after Commit at 5, raising to 7 allows two decreases back
        /// to 5, and a third is ignored. The widget's value and the mobile's base value move
        /// together.
        /// </summary>
        private void meta_OnDecrease(Widget source)
        {
            // Any press clears the level-up tutorial reminder, even when nothing changes.
            Tutorial.GetMessage<LevelUpMessage>().SetReminder(false);
            var stat = source as MetaAttributeWidget;
            if (stat.Value > stat.MinValue)
            {
                target.StatPoints += 1;
                stat.Value -= 1;
                if (stat == violence)
                {
                    target.Mobile.Violence.BaseValue -= 1;
                }
                else if (stat == cruelty)
                {
                    target.Mobile.Cruelty.BaseValue -= 1;
                }
                else if (stat == relentlessness)
                {
                    target.Mobile.Relentlessness.BaseValue -= 1;
                }
                else if (stat == adamancy)
                {
                    target.Mobile.Adamancy.BaseValue -= 1;
                }
            }
            // Button visibility is refreshed after every press, including ignored ones.
            CheckMetaButtons();
        }

        /// <summary>
        /// Spends one StatPoint per press. The only limit is the remaining StatPoints, and the
        /// widget's value and the matching base value are raised together.
        /// </summary>
        private void meta_OnIncrease(Widget source)
        {
            Tutorial.GetMessage<LevelUpMessage>().SetReminder(false);
            if (target.StatPoints > 0)
            {
                target.StatPoints -= 1;
                (source as MetaAttributeWidget).Value += 1;
                if (source == violence)
                {
                    target.Mobile.Violence.BaseValue += 1;
                }
                else if (source == cruelty)
                {
                    target.Mobile.Cruelty.BaseValue += 1;
                }
                else if (source == relentlessness)
                {
                    target.Mobile.Relentlessness.BaseValue += 1;
                }
                else if (source == adamancy)
                {
                    target.Mobile.Adamancy.BaseValue += 1;
                }
            }
            CheckMetaButtons();
        }

        /// <summary>
        /// Places a new row directly under the container's last child (or at y 0) plus yPadding.
        /// The name defaults to the text and the value to an empty string. It returns the visible
        /// row, so a handler attached later through WithToolTip reaches only that row and not its
        /// mirror.
        /// </summary>
        private Widgets.KeyValueWidget<string> AddToContainer(
            Widget container,
            string text,
            string value = null,
            int yPadding = 0,
            string name = null,
            HorizontalAlign hAlign = HorizontalAlign.Right,
            bool hasToolTip = false,
            bool isEquipStat = false)
        {
            // Example: the previous row's Bottom is 40 and yPadding is 8, so the new row sits at y
            // 48.
            var y = 0;
            if (container.Children.Count > 0)
            {
                y = container.Children[container.Children.Count - 1].Bottom;
            }
            y += yPadding;

            if (value == null)
            {
                value = "";
            }

            if (name == null)
            {
                name = text;
            }

            var widget = new Widgets.KeyValueWidget<string>(name, Engine.GUI.DefaultFont, text, container.Width, value, 0, y, new Padding(3), 0, hAlign);
            if (hasToolTip)
            {
                widget.ToolTipEnabled = true;
                widget.OnShowToolTip += widget_OnShowToolTip;
            }
            container.AddChild(widget);
            if (isEquipStat)
            {
                // The mirror uses the same arguments plus a trailing false, and shares the shared
                // tooltip handler only when hasToolTip is set.
                var statWidget = new Widgets.KeyValueWidget<string>(name, Engine.GUI.DefaultFont, text, container.Width, value, 0, y, new Padding(3), 0, hAlign, false);
                if (hasToolTip)
                {
                    statWidget.ToolTipEnabled = true;
                    statWidget.OnShowToolTip += widget_OnShowToolTip;
                }
                // Indexer assignment, so a repeated name replaces the earlier mirror.
                equipStats[name] = statWidget;
            }
            return widget;
        }

        /// <summary>
        /// Shared tooltip handler that chooses its content by row name: damage breakdown, a fixed
        /// damage-reduction explanation, or an attribute looked up by name. Any exception is shown
        /// inside the tooltip as its type, message, file and line instead of propagating.
        /// </summary>
        private void widget_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                if (source.Name == "Dam")
                {
                    var minDam = Target.Mobile.MinMeleeDamage;
                    var maxDam = Target.Mobile.MaxMeleeDamage;
                    var bonusminDam = MeleeAttack.GetStaffBonusDamage(Target.Mobile, true, true);
                    var bonusmaxDam = MeleeAttack.GetStaffBonusDamage(Target.Mobile, true, false);
                    var tip = "";
                    // The staff line is added only when either bonus is positive.
                    if (bonusminDam > 0 || bonusmaxDam > 0)
                        tip = "\nStaff Master: " + "+" + bonusminDam + " / " + "+" + bonusmaxDam;
                    toolTip.Title = "Physical Damage";
                    // "0.0##" with the invariant culture shows 1 as "1.0" and 1.25 as "1.25".
                    toolTip.Text = "Minimum " + minDam.GetBreakDown() + "\nMaximum " + maxDam.GetBreakDown() + "\n" + "Multiplier x" + GetDamageMultiplier(DamageType.Physical, false).ToString("0.0##", CultureInfo.InvariantCulture) + tip;
                }
                else if (source.Name == "Physical DR" || source.Name == "Magical DR")
                {
                    // FromColor with an argument starts coloured text, and with none it ends it,
                    // so only the word is tinted.
                    toolTip.Title = "Damage Reduction (" + (source.Name == "Physical DR" ? ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "Physical" + ControlCode.FromColor() : ControlCode.FromColor(Engine.Colors.MagicDamage) + "Magical" + ControlCode.FromColor()) + ")";
                    toolTip.Text = "Damage reduction reduces incoming damage by the percentage displayed after " + (source.Name == "Physical DR" ? "toughness" : "resistance") + " is subtracted from the damage, but before any other modifiers.";
                }
                else
                {
                    var attribute = Target.Mobile.GetAttributeByName(source.Name);
                    if (attribute == null)
                    {
                        // The explicit throw lets the catch below show which row name failed to
                        // resolve.
                        throw new NullReferenceException("Target.Mobile.GetAttributeByName(" + source.Name + ") on " + Target.Mobile + " returned null.");
                    }
                    // Cleared first so an attribute that is neither Meta nor Core gets no title.
                    toolTip.Title = null;
                    if (attribute is MetaAttribute)
                    {
                        toolTip.Title = "Meta Attribute";
                    }
                    else if (attribute is CoreAttribute)
                    {
                        toolTip.Title = "Core Attribute";
                    }
                    toolTip.Text = attribute.Description + "\n" + attribute.GetBreakDown();
                }
            }
            catch (Exception e)
            {
                // File name and line come from debug information captured with the trace; without
                // it they are empty or 0.
                var st = new System.Diagnostics.StackTrace(e, true);
                var frame = st.GetFrame(0);

                toolTip.Title = e.GetType().Name.ToStringInvariant();
                toolTip.Text = e.Message;
                toolTip.Text += "\nIn " + System.IO.Path.GetFileNameWithoutExtension(frame.GetFileName()) + ", " + "line " + frame.GetFileLineNumber();
            }
            // Styling is applied after the try/catch, so error tooltips look the same as normal
            // ones.
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Shows the level for the current game, the best game and all-time totals, each as
        /// LevelsGained plus one, so 4 levels gained shows as 5.
        /// </summary>
        private void levels_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                toolTip.Text = "This game: " + (Engine.Player.Stats.LevelsGained + 1).ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "Highest: " + (Engine.BestInGameStats.LevelsGained + 1).ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "All time: " + (Engine.TotalsStats.LevelsGained + 1).ToStringInvariant(true);
            }
            catch
            {
                // On any failure the text is blanked rather than showing error details, unlike
                // widget_OnShowToolTip.
                toolTip.Text = null;
            }
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Same three-record layout as levels_OnShowToolTip, using form points as stored, without
        /// the plus one.
        /// </summary>
        private void formExp_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                toolTip.Text = "This game: " + Engine.Player.Stats.FormPoints.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "Highest: " + Engine.BestInGameStats.FormPoints.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "Gained all time: " + Engine.TotalsStats.FormPoints.ToStringInvariant(true);
            }
            catch
            {
                toolTip.Text = null;
            }
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Same three-record layout for experience.
        /// </summary>
        private void exp_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                toolTip.Text = "This game: " + Engine.Player.Stats.Experience.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "Highest: " + Engine.BestInGameStats.Experience.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "All time: " + Engine.TotalsStats.Experience.ToStringInvariant(true);
            }
            catch
            {
                toolTip.Text = null;
            }
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Same three-record layout for turn counts.
        /// </summary>
        private void turn_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                toolTip.Text = "This game: " + Engine.Player.Stats.TurnCount.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "Highest: " + Engine.BestInGameStats.TurnCount.ToStringInvariant(true);
                toolTip.Text += Environment.NewLine + "All time: " + Engine.TotalsStats.TurnCount.ToStringInvariant(true);
            }
            catch
            {
                toolTip.Text = null;
            }
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }
        /// <summary>
        /// Shows the melee damage range scaled by the buff multiplier computed for critical hits,
        /// then the Critical attribute's breakdown. Its min/max calls pass true as the final
        /// argument where the Dam row passes false. Errors are shown the same way as in
        /// widget_OnShowToolTip.
        /// </summary>
        private void crit_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            try
            {
                double critMultiplier = GetDamageMultiplier(DamageType.Physical, true);
                var attribute = Target.Mobile.Critical;
                toolTip.Text = attribute.Description;
                toolTip.Text += "\nDamage: " + (MeleeAttack.GetMinDamage(Target.Mobile, true, true) * critMultiplier).Round() +
                                "-" + (MeleeAttack.GetMaxDamage(Target.Mobile, true, true) * critMultiplier).Round();
                toolTip.Text += "\n" + attribute.GetBreakDown();
            }
            catch (Exception e)
            {
                var st = new System.Diagnostics.StackTrace(e, true);
                var frame = st.GetFrame(0);

                toolTip.Title = e.GetType().Name.ToStringInvariant();
                toolTip.Text = e.Message;
                toolTip.Text += "\nIn " + System.IO.Path.GetFileNameWithoutExtension(frame.GetFileName()) + ", " + "line " + frame.GetFileLineNumber();
            }
            toolTip.Opacity = Engine.ToolTipOpacity;
            toolTip.Color = Engine.Colors.ToolTipBackground;
        }

        /// <summary>
        /// Returns the calculated value, with "%" when isPercent is set. Below UnmodifiedValue it
        /// is coloured as decreased. Otherwise it is coloured as increased only if some visible
        /// modifier has a positive BaseValue or BaseMultiplier and the target has any buff with
        /// time remaining. Example: unmodified 10, calculated 12, a visible +2 modifier and one
        /// buff with 3s left gives a coloured "12"; with no active buff it is a plain "12".
        /// </summary>
        private string StatToString(ModifiableAttribute stat, bool isPercent = false)
        {
            var result = stat.CalculateValue(true);
            if (result >= stat.UnmodifiedValue)
            {
                var increased = false;
                // Stops scanning as soon as one qualifying modifier meets an active buff.
                foreach (var mod in stat.Modifiers)
                {
                    if (!mod.Hidden)
                    {
                        if (mod.BaseValue > 0 || mod.BaseMultiplier > 0)
                        {
                            if (Target != null && Target.Mobile != null)
                            {
                                foreach (var buff in Target.Mobile.Buffs)
                                {
                                    if (buff.Remaining > TimeSpan.Zero)
                                    {
                                        increased = true;
                                        break;
                                    }
                                }
                            }
                            if (increased)
                                break;
                        }
                    }
                }
                if (increased)
                    return ControlCode.FromColor(Engine.Colors.IncreasedAttribute) + result.ToStringInvariant() + (isPercent ? "%" : "") + ControlCode.FromColor();
                return result.ToStringInvariant() + (isPercent ? "%" : "");
            }
            return ControlCode.FromColor(Engine.Colors.DecreasedAttribute) + result.ToStringInvariant() + (isPercent ? "%" : "") + ControlCode.FromColor();
        }

        /// <summary>
        /// Values are re-read on every update, so the window reflects stat changes without needing
        /// events.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            UpdateStats();

            return base.Update(currentTime);
        }

        /// <summary>
        /// The row must exist under this name in the container's NamedChildren. The mirror is
        /// updated only when the name was registered as an equip stat.
        /// </summary>
        private void SetNamedStat(string name, string value, Widget container)
        {
            (container.NamedChildren[name] as Widgets.KeyValueWidget<string>).Value = value;
            if (equipStats.ContainsKey(name))
            {
                (equipStats[name] as Widgets.KeyValueWidget<string>).Value = value;
            }
        }

        /// <summary>
        /// Does nothing until a Target with a Mobile is set. Meta widgets get Value from base
        /// values (points spent) and DisplayValue from the modified values.
        /// </summary>
        private void UpdateStats()
        {
            if (target != null && target.Mobile != null)
            {
                var mob = target.Mobile;

                (NamedChildren["Violence"] as MetaAttributeWidget).Value = mob.Violence.BaseValue;
                (NamedChildren["Cruelty"] as MetaAttributeWidget).Value = mob.Cruelty.BaseValue;
                (NamedChildren["Relentlessness"] as MetaAttributeWidget).Value = mob.Relentlessness.BaseValue;
                (NamedChildren["Adamancy"] as MetaAttributeWidget).Value = mob.Adamancy.BaseValue;

                (NamedChildren["Violence"] as MetaAttributeWidget).DisplayValue = mob.Violence.Value;
                (NamedChildren["Cruelty"] as MetaAttributeWidget).DisplayValue = mob.Cruelty.Value;
                (NamedChildren["Relentlessness"] as MetaAttributeWidget).DisplayValue = mob.Relentlessness.Value;
                (NamedChildren["Adamancy"] as MetaAttributeWidget).DisplayValue = mob.Adamancy.Value;

                // Three of these rows read properties under different names (Power, Focus, Force);
                // that mapping exists only here.
                SetNamedStat("Strength", StatToString(mob.Strength), statsContainer);
                SetNamedStat("Sorcery", StatToString(mob.Power), statsContainer);
                SetNamedStat("Precision", StatToString(mob.Focus), statsContainer);
                SetNamedStat("Affliction", StatToString(mob.Force), statsContainer);

                SetNamedStat("Toughness", StatToString(mob.Toughness), statsContainer);
                SetNamedStat("Resistance", StatToString(mob.Resistance), statsContainer);
                SetNamedStat("Constitution", StatToString(mob.Constitution), statsContainer);
                SetNamedStat("Endurance", StatToString(mob.Endurance), statsContainer);
                SetNamedStat("Spirit", StatToString(mob.Spirit), statsContainer);

                SetNamedStat("Level", mob.Level.ToStringInvariant(), levelContainer);
                SetNamedStat("Exp", target.Experience.ToStringInvariant(true), levelContainer);
                SetNamedStat("ExpToLevel", target.ExperienceToLevel.ToStringInvariant(true), levelContainer);
                SetNamedStat("StatPoints", target.StatPoints.ToStringInvariant(), levelContainer);
                SetNamedStat("Form", mob.DisplayName, levelContainer);
                // Once the current form is mastered, both form rows show fixed text instead of
                // numbers.
                SetNamedStat("FormPts", !target.CurrentForm.Mastered ? target.CurrentForm.Experience.ToStringInvariant(true) : "N/A", levelContainer);
                SetNamedStat("FormPtsToLevel", !target.CurrentForm.Mastered ? target.CurrentForm.ExpToLevel.ToStringInvariant(true) : "Mastered", levelContainer);
                // Shows an empty value when the player has no Stats object.
                SetNamedStat("Turn", target.Stats != null ? target.Stats.TurnCount.ToStringInvariant(true) : "", levelContainer);
                
                // Example: min 4, max 9 and multiplier 1.2 give 4.8 and 10.8, displayed as "5-11".
                var damMod = GetDamageMultiplier(DamageType.Physical, false);
                SetNamedStat("Dam", (MeleeAttack.GetMinDamage(mob, true, false) * damMod).Round() + "-" + (MeleeAttack.GetMaxDamage(mob, true, false) * damMod).Round(), miscContainer);
                SetNamedStat("Critical", StatToString(mob.Critical, true), miscContainer);
                SetNamedStat("Size", mob.Size.ToString(), miscContainer);
                SetNamedStat("Accuracy", StatToString(mob.Accuracy, true), miscContainer);
                SetNamedStat("Evasion", StatToString(mob.Evasion, true), miscContainer);
                SetNamedStat("Stealth", StatToString(mob.Stealth, true), miscContainer);
                SetNamedStat("Speed", StatToString(mob.Speed), miscContainer);
                var reducePhysical = BaseAttack.GetGearDamageReduction(mob, DamageType.Physical);
                var reduceMagical = BaseAttack.GetGearDamageReduction(mob, DamageType.Magical);
                SetNamedStat("Physical DR", FloatExtensions.ToPercentage(reducePhysical, 0, false), miscContainer);
                SetNamedStat("Magical DR", FloatExtensions.ToPercentage(reduceMagical, 0, false), miscContainer);

                // Rechecked on every update, so the buttons follow StatPoints however it changes.
                CheckMetaButtons();
            }
        }

        /// <summary>
        /// Starts at 1.0 and adds each buff's contribution, so the effects are additive, not
        /// compounded; buffs adding 0.25 and 0.5 give 1.75.
        /// </summary>
        private double GetDamageMultiplier(DamageType type, bool crit)
        {
            var totalMultiplier = 1.0;
            if (Target != null && Target.Mobile != null && Target.Mobile.Buffs != null)
            {
                foreach (var buff in Target.Mobile.Buffs)
                {
                    totalMultiplier += buff.GetDamageMultiplier(null, type, crit, false, false);
                }
            }
            return totalMultiplier;
        }

        /// <summary>
        /// Skipped while the window is disabled. Plus buttons depend only on StatPoints being
        /// positive, and each meta widget decides its own minus button.
        /// </summary>
        private void CheckMetaButtons()
        {
            if (IsDisabled)
            {
                return;
            }

            if (target.StatPoints > 0)
            {
                ShowPlusButtons();
            }
            else
            {
                HidePlusButtons();
            }
            violence.ShowHideMinButton();
            cruelty.ShowHideMinButton();
            relentlessness.ShowHideMinButton();
            adamancy.ShowHideMinButton();
        }

        private void ShowPlusButtons()
        {
            violence.ShowPlusButton();
            cruelty.ShowPlusButton();
            relentlessness.ShowPlusButton();
            adamancy.ShowPlusButton();
        }

        private void HidePlusButtons()
        {
            violence.HidePlusButton();
            cruelty.HidePlusButton();
            relentlessness.HidePlusButton();
            adamancy.HidePlusButton();
        }

        /// <summary>
        /// Refreshes widget values from the mobile first, so each MinValue is taken from the
        /// current base value. Afterwards, decreases cannot go below these values.
        /// </summary>
        public void Commit()
        {
            UpdateStats();
            violence.MinValue = violence.Value;
            cruelty.MinValue = cruelty.Value;
            relentlessness.MinValue = relentlessness.Value;
            adamancy.MinValue = adamancy.Value;
        }

        /// <summary>
        /// Assigning a target changes nothing on screen until the next Update or Commit, and does
        /// not reset the widgets' MinValue.
        /// </summary>
        public Player Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
            }
        }
    }
}
