/*
 * Builds a dialog for choosing custom game options and turns the chosen widget states into a
 * GameSettings object on demand. The constructor lays widgets out from top to bottom, placing each
 * row below the previous label's Bottom, and ends by sizing the window to its last child. The
 * preset buttons push a GameSettings preset back into the widgets through UpdateSettings. The
 * Settings property reads the widgets and builds a fresh GameSettings each time it is read.
 * Several sliders store special cases ('Auto', 'Permadeath', 'Infinite') in their label text,
 * which their OnValueChanged handlers write and Settings reads back, so both sides must use the
 * same strings.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Items;
using TextureFontLib;

namespace MidBoss.GUI
{
    /// <summary>
    /// The widgets themselves are the only store of the chosen options; no separate settings object
    /// is kept between reads of Settings.
    /// </summary>
    public class CustomGameWindow : MidBossWindow
    {
        /// <summary>
        /// Feeds the 'Random' button; it is created once per window, so repeated clicks draw
        /// successive values from the same generator.
        /// </summary>
        private Random random;

        private Slider levelSizeSlider;
        private Slider floor2SizeSlider;
        private Slider roomSizeSlider;
        private Slider expMultSlider;
        private Slider livesSlider;
        /// <summary>
        /// Holds one of nine fixed rarity names; the same strings are matched in
        /// rareFrequency_OnShowToolTip and in Settings, so renaming an entry means changing all
        /// three places.
        /// </summary>
        private ListWidget<String> rareFrequency;

        private CheckMark cheatsCheck;
        private CheckMark guaranteedSpawnsCheck;
        private CheckMark cursedCheck;
        private CheckMark irremovableCursedCheck;
        private CheckMark unidentifiedCheck;
        private CheckMark trapsCheck;
        private CheckMark possessLosCheck;
        private CheckMark allInnatesCheck;
        private CheckMark maggotCarrionCheck;
        private CheckMark narrativeBuffsCheck;

        private ButtonWidget startButton;
        /// <summary>
        /// No click handler is attached here; the owner of the window attaches one and reads
        /// Settings to start the game.
        /// </summary>
        public ButtonWidget StartButton { get { return startButton; } }
        private TextBox seedText;
        /// <summary>
        /// Its text is rewritten on each Update while the window is visible.
        /// </summary>
        private Label globalStatsLabel;

        /// <summary>
        /// Each row's label is placed at the previous label's Bottom plus Pad, or plus Margin
        /// between groups. Right-side controls are built at X 0 and then right-aligned with
        /// SetX(Width - Margin - control.Width), because their width is only known once they exist.
        /// </summary>
        public CustomGameWindow(ContentManager content, Font font, float ptSize)
            : base("Custom game", Engine.Colors.MiscMenuBackground, 0, 0, 500, (int)(350), 0.9f)
        {
            random = new MersenneTwister();

            // Margin separates groups from each other and from the window edge; Pad separates rows
            // and adjacent buttons.
            Int32 Margin = 8;
            Int32 Pad = 2;
            Font = font;
            FontSize = ptSize;
            Label l = new Label("Custom Game Settings", Font, 0, Margin, true);
            AddChild(l);
            // Centres the title. For example, a 184-pixel label in the 500-pixel window gets X =
            // (500 - 16 - 184) / 2 = 150.
            l.SetX((Width - (Margin * 2) - l.Width) / 2);

            l = new Label("Seed", Font, Margin, l.Bottom + Margin);
            AddChild(l);

            seedText = new TextBox(Font, 0, l.Y, 200);
            // Control codes are stripped from typed text, so no colour codes end up in the seed
            // string that Settings hashes.
            seedText.StripControlCodes = true;
            seedText.SetX(Width - Margin - seedText.Width);
            AddChild(seedText);
            l.ToolTip.Text = seedText.ToolTip.Text = "World seed. Leave blank for a random seed.";
            l.ToolTipEnabled = this.seedText.ToolTipEnabled = true;
            l.ToolTip.Opacity = seedText.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = seedText.ToolTip.Color = Engine.Colors.ToolTipBackground;
            // Only the seed box's tooltip appears without delay; its label keeps the default
            // delay.
            this.seedText.ToolTip.Delay = TimeSpan.Zero;

            ButtonWidget randomButton = new ButtonWidget("Random", Font, 0, l.Y, 80, seedText.Height);
            // The button sits just left of the seed box, on the same row and at the same height.
            randomButton.SetX(seedText.X - Pad - randomButton.Width);
            // Next(Int32.MaxValue) yields a value from 0 to Int32.MaxValue - 1, which always
            // parses as an Int32 in Settings. A random seed therefore takes the numeric path and
            // never sets TextSeed.
            randomButton.OnClick += (Widget w) => seedText.Text = random.Next(Int32.MaxValue).ToStringInvariant();
            AddChild(randomButton);

            l = new Label("Level size", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // The range is 3 to 10 rooms per axis, starting at the Standard preset's value.
            levelSizeSlider = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), 0, l.Y, 150, 3, 10, GameSettings.Standard.LevelSize);
            levelSizeSlider.SetX(Width - Margin - levelSizeSlider.Width);
            AddChild(levelSizeSlider);
            l.ToolTip.Text = levelSizeSlider.ToolTip.Text = "Number of rooms along both axes, each room's size in tiles is set by the 'Room size' setting.";
            l.ToolTipEnabled = this.levelSizeSlider.ToolTipEnabled = true;
            l.ToolTip.Opacity = levelSizeSlider.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = levelSizeSlider.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Floor 2 size", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // The range is 2 to 10, and the minimum of 2 also serves as the 'Auto' position.
            floor2SizeSlider = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), 0, l.Y, 150, 2, 10, 2);
            floor2SizeSlider.SetX(Width - Margin - floor2SizeSlider.Width);
            // The value is rounded before the comparison, so anything that rounds to 2 shows
            // 'Auto'. This handler only ever writes 'Auto', and Settings turns that label into a
            // floor size of 0.
            floor2SizeSlider.OnValueChanged += (Widget w, double value) => { if (Calc.Round(value) <= floor2SizeSlider.Min) { floor2SizeSlider.Label.Text = "Auto"; floor2SizeSlider.RepositionLabel(); } };
            // The handler is attached before this call so that the starting value can receive the
            // 'Auto' label.
            floor2SizeSlider.SetValue(floor2SizeSlider.Min);
            AddChild(floor2SizeSlider);
            l.ToolTip.Text = floor2SizeSlider.ToolTip.Text = "Number of rooms along both axes for the 2nd floor. If set to auto the 2nd floor may be slightly smaller than other floors.";
            l.ToolTipEnabled = this.floor2SizeSlider.ToolTipEnabled = true;
            l.ToolTip.Opacity = floor2SizeSlider.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = floor2SizeSlider.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Room tile size", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // The range is 9 to 13 tiles, starting at the Standard room size.
            roomSizeSlider = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), 0, l.Y, 150, 9, 13, GameSettings.Standard.RoomSize);
            roomSizeSlider.SetX(Width - Margin - roomSizeSlider.Width);
            AddChild(roomSizeSlider);
            l.ToolTip.Text = roomSizeSlider.ToolTip.Text = "Maximum size in tiles along both axes for each room in the level.";
            l.ToolTipEnabled = this.roomSizeSlider.ToolTipEnabled = true;
            l.ToolTip.Opacity = roomSizeSlider.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = roomSizeSlider.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Experience multiplier", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // The range is 0.1 to 10 with two decimal places; the 0.1 end is the 'Auto' position
            // rather than a real multiplier.
            expMultSlider = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), 0, l.Y, 150, 0.1, 10, GameSettings.Standard.ExpMultiplier, decimalPlaces: 2);
            expMultSlider.Ease = new CubicEase(EaseMode.EaseOut);
            expMultSlider.SetX(Width - Margin - expMultSlider.Width);
            // Unlike the other sliders, the value is compared without rounding, so only values at
            // or below 0.1 show 'Auto'. Settings then passes 0 as the multiplier.
            expMultSlider.OnValueChanged += (Widget w, double value) => { if (value <= 0.1) { expMultSlider.Label.Text = "Auto"; expMultSlider.RepositionLabel(); } };
            // Moving to 0.1 makes the window open with the multiplier on 'Auto', replacing the
            // Standard value passed to the constructor.
            expMultSlider.SetValue(expMultSlider.Min);
            AddChild(expMultSlider);
            l.ToolTip.Text = expMultSlider.ToolTip.Text = "If set to auto the experience multiplier is calculated automatically from the level size.";
            l.ToolTipEnabled = this.expMultSlider.ToolTipEnabled = true;
            l.ToolTip.Opacity = expMultSlider.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = expMultSlider.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Number of extra lives", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // The range is -1 to 16: -1 is shown as 'Permadeath', 16 as 'Infinite', and the values
            // in between are literal counts of extra lives.
            livesSlider = new Slider(Font, content.LoadTexture("widgets/sliderempty"), content.LoadTexture("widgets/sliderfull"), 0, l.Y, 150, -1, 16, 0);
            livesSlider.SetX(Width - Margin - livesSlider.Width);
            // Both ends are checked separately on rounded values, so a value that rounds to 16
            // reads 'Infinite' and one that rounds to -1 reads 'Permadeath'.
            livesSlider.OnValueChanged += (Widget w, double value) => { if (Calc.Round(value) <= livesSlider.Min) { livesSlider.Label.Text = "Permadeath"; livesSlider.RepositionLabel(); } if (Calc.Round(value) >= livesSlider.Max) { livesSlider.Label.Text = "Infinite"; livesSlider.RepositionLabel(); } };
            // Starting at -1 opens a new window on 'Permadeath' rather than on the 0 given to the
            // constructor.
            livesSlider.SetValue(livesSlider.Min);
            AddChild(livesSlider);
            l.ToolTip.Text = livesSlider.ToolTip.Text = "Number of times the player can respawn on death, if set to the 'Permadeath' respawning is not possible and no extra lives can be gained, if set to the 'Infinite' the player will" +
                " never game over.";
            l.ToolTipEnabled = livesSlider.ToolTipEnabled = true;
            l.ToolTip.Opacity = livesSlider.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = livesSlider.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Rare item drop rate", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            // Its height matches the experience slider so the row lines up with the slider rows.
            // The nine names run in order from fewest to most rares.
            rareFrequency = new ListWidget<String>(Font, Margin, l.Y, 200, expMultSlider.Height, new List<String>() { "Extremely uncommon", "Very uncommon", "Uncommon", "Slightly uncommon", "Default", "Slightly common", "Common", "Very common", "Extremely common" });
            // It starts on 'Slightly common', the same value UpdateSettings picks for the Quick
            // and Standard presets.
            rareFrequency.SetValue("Slightly common");
            rareFrequency.SetX(Width - Margin - rareFrequency.Width);
            AddChild(rareFrequency);
            // The tooltip depends on the current choice, so a handler builds it when shown instead
            // of the text being set once as for the other rows.
            rareFrequency.OnShowToolTip += rareFrequency_OnShowToolTip;
            l.OnShowToolTip += rareFrequency_OnShowToolTip;
            l.ToolTipEnabled = rareFrequency.ToolTipEnabled = true;
            l.ToolTip.Opacity = rareFrequency.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = rareFrequency.ToolTip.Color = Engine.Colors.ToolTipBackground;

            // A Margin gap, larger than the usual Pad, separates the checkbox block from the
            // slider rows above.
            l = new Label("Allow cheats", Font, Margin, l.Bottom + Margin);
            AddChild(l);

            // Each checkbox is created at its label's position, and the label is then moved to the
            // checkbox's right edge. Defaults come from the Standard preset, except cheats, which
            // start unchecked.
            cheatsCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), false);
            l.SetX(cheatsCheck.Right);
            AddChild(cheatsCheck);

            // The second column starts at half the window width and reuses the left label's Y, so
            // the two form one row. The next row still steps down from l.Bottom.
            l = new Label("Guaranteed spawns", Font, Width / 2 + Margin, l.Y);
            AddChild(l);

            guaranteedSpawnsCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.GuaranteedSpawns);
            l.SetX(guaranteedSpawnsCheck.Right);
            AddChild(guaranteedSpawnsCheck);
            l.ToolTip.Text = guaranteedSpawnsCheck.ToolTip.Text = "Makes sure a certain number of new enemies always spawn on appropriate floors. Unchecking this makes spawning more random and may cause a lack of level appropriate enemies.";
            l.ToolTipEnabled = guaranteedSpawnsCheck.ToolTipEnabled = true;
            l.ToolTip.Opacity = guaranteedSpawnsCheck.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = guaranteedSpawnsCheck.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Cursed items", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            cursedCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.CursedItems);
            l.SetX(cursedCheck.Right);
            AddChild(cursedCheck);

            l = new Label("Irremovable cursed items", Font, Width / 2 + Margin, l.Y);
            AddChild(l);

            irremovableCursedCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.IrremovableCursedItems);
            l.SetX(irremovableCursedCheck.Right);
            AddChild(irremovableCursedCheck);
            l.ToolTip.Text = irremovableCursedCheck.ToolTip.Text = "Once equipped cursed items cannot be unequipped until the curse is removed.";
            l.ToolTipEnabled = irremovableCursedCheck.ToolTipEnabled = true;
            l.ToolTip.Opacity = irremovableCursedCheck.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = irremovableCursedCheck.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Unidentified items", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            unidentifiedCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.UnidentifiedItems);
            l.SetX(unidentifiedCheck.Right);
            AddChild(unidentifiedCheck);

            l = new Label("Traps", Font, Width / 2 + Margin, l.Y);
            AddChild(l);

            trapsCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.Traps);
            l.SetX(trapsCheck.Right);
            AddChild(trapsCheck);

            l = new Label("Possess needs line of sight", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            possessLosCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.PossessionNeedsLos);
            l.SetX(possessLosCheck.Right);
            AddChild(possessLosCheck);

            l = new Label("All innates for free as imp", Font, Width / 2 + Margin, l.Y);
            AddChild(l);

            allInnatesCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.AllInnatesAsImp);
            l.SetX(allInnatesCheck.Right);
            AddChild(allInnatesCheck);
            l.ToolTip.Text = allInnatesCheck.ToolTip.Text = "When in imp form, all innate abilities of all mastered forms apply automatically, even if these forms aren't equipped.";
            l.ToolTipEnabled = allInnatesCheck.ToolTipEnabled = true;
            l.ToolTip.Opacity = allInnatesCheck.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = allInnatesCheck.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Rot maggots are carrion", Font, Margin, l.Bottom + Pad);
            AddChild(l);

            maggotCarrionCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.MaggotCarrion);
            l.SetX(maggotCarrionCheck.Right);
            AddChild(maggotCarrionCheck);
            l.ToolTip.Text = maggotCarrionCheck.ToolTip.Text = "Rot maggots can be affected by the carrion ability and can spawn more rot maggots on death if carrion is active.";
            l.ToolTipEnabled = maggotCarrionCheck.ToolTipEnabled = true;
            l.ToolTip.Opacity = maggotCarrionCheck.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = maggotCarrionCheck.ToolTip.Color = Engine.Colors.ToolTipBackground;

            l = new Label("Narrative mode buffs", Font, Width / 2 + Margin, l.Y);
            AddChild(l);

            narrativeBuffsCheck = new CheckMark(l.X, l.Y, content.LoadTexture("widgets/checkoff"), content.LoadTexture("widgets/checkon"), GameSettings.Standard.NarrativeBuffs);
            l.SetX(narrativeBuffsCheck.Right);
            AddChild(narrativeBuffsCheck);
            l.ToolTip.Text = narrativeBuffsCheck.ToolTip.Text = "You gain permanent buffs to your meta attributes, HP, MP, stamina, and damage reduction.";
            l.ToolTipEnabled = narrativeBuffsCheck.ToolTipEnabled = true;
            l.ToolTip.Opacity = narrativeBuffsCheck.ToolTip.Opacity = Engine.ToolTipOpacity;
            l.ToolTip.Color = narrativeBuffsCheck.ToolTip.Color = Engine.Colors.ToolTipBackground;

            // Children[Count - 1] is the last widget added, the narrative buffs checkbox, so this
            // label lands below the final checkbox row.
            this.globalStatsLabel = new Label("Global stat tracking", Font, Margin, this.Children[this.Children.Count - 1].Bottom + Margin);
            AddChild(globalStatsLabel);

            // Preset buttons are sized to their caption width plus 20 pixels and take the Random
            // button's height, so all buttons match.
            ButtonWidget quickButton = new ButtonWidget("Quick", Font, Margin, this.Children[this.Children.Count - 1].Bottom + Margin, (Int32)Font.CalcWidth("Quick", FontSize) + 20, randomButton.Height);
            AddChild(quickButton);
            quickButton.OnClick += quickButton_OnClick;
            ButtonWidget standardButton = new ButtonWidget("Standard", Font, quickButton.Right + Pad, quickButton.Y, (Int32)Font.CalcWidth("Standard", FontSize) + 20, randomButton.Height);
            AddChild(standardButton);
            standardButton.OnClick += standardButton_OnClick;
            ButtonWidget extendedButton = new ButtonWidget("Extended", Font, standardButton.Right + Pad, standardButton.Y, (Int32)Font.CalcWidth("Extended", FontSize) + 20, randomButton.Height);
            AddChild(extendedButton);
            extendedButton.OnClick += extendedButton_OnClick;

            ButtonWidget closeButton = new ButtonWidget("Close", Font, 0, quickButton.Y, (Int32)Font.CalcWidth("Close", FontSize) + 20, randomButton.Height);
            closeButton.SetX(Width - Margin - closeButton.Width);
            // Close only hides the window; widget values stay as they are for the next time it is
            // shown.
            closeButton.OnClick += (Widget w) => Hide();
            AddChild(closeButton);

            startButton = new ButtonWidget("Start", Font, 0, quickButton.Y, (Int32)Font.CalcWidth("Start", FontSize) + 20, randomButton.Height);
            // Start sits left of Close on the same button row.
            startButton.SetX(closeButton.X - Pad - startButton.Width);
            AddChild(startButton);

            // This replaces the height given to the base constructor. The last child added is the
            // Start button, so the window ends one Margin below the button row.
            SetHeight(Children[Children.Count - 1].Bottom + Margin);
        }

        /// <summary>
        /// While visible, each update reads Settings, which builds a new GameSettings from the
        /// widgets, to recolour the stats text. A hidden window skips this work.
        /// </summary>
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (Visible)
            {
                // The colour control code goes in front of the state word, so only 'enabled' or
                // 'disabled' is coloured.
                this.globalStatsLabel.Text = "Global stat tracking " + (Settings.CountsTowardsGlobalStats ? ControlCode.FromColor(Engine.Colors.IncreasedAttribute) + "enabled" : ControlCode.FromColor(Engine.Colors.DecreasedAttribute) + "disabled");
            }

            return base.Update(currentTime);
        }
        /// <summary>
        /// Builds the rare-drop tooltip for both the list and its label. The format adds a newline,
        /// the chosen name and that preset's RaresChance as a percentage. The four uncommon presets
        /// pass 1 to ToPercentage, while the rest use its default. A value outside the nine names
        /// leaves concat empty, so only the first sentence shows.
        /// </summary>
        private void rareFrequency_OnShowToolTip(Widget source, ToolTip toolTip)
        {
            String concat = "";
            String value = @"{0}{1}: {2} of drops will be rare or better.";
            switch (rareFrequency.Value)
            {
                case "Extremely uncommon":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresExtremelyUncommon.RaresChance.ToPercentage(1));
                    break;
                case "Very uncommon":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresVeryUncommon.RaresChance.ToPercentage(1));
                    break;
                case "Uncommon":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresUncommon.RaresChance.ToPercentage(1));
                    break;
                case "Slightly uncommon":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresSlightlyUncommon.RaresChance.ToPercentage(1));
                    break;
                case "Default":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.Default.RaresChance.ToPercentage());
                    break;
                case "Slightly common":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresSlightlyCommon.RaresChance.ToPercentage());
                    break;
                case "Common":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresCommon.RaresChance.ToPercentage());
                    break;
                case "Very common":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresVeryCommon.RaresChance.ToPercentage());
                    break;
                case "Extremely common":
                    concat = value.FormatString(Environment.NewLine, rareFrequency.Value, Rarity.RaresExtremelyCommon.RaresChance.ToPercentage());
                    break;
            }
            toolTip.Text = "How often rare or better items drop." + concat;
        }

        private void quickButton_OnClick(Widget source)
        {
            // Each preset button only copies a preset into the widgets; nothing starts until the
            // StartButton handler attached elsewhere runs.
            UpdateSettings(GameSettings.Quick);
        }

        private void standardButton_OnClick(Widget source)
        {
            UpdateSettings(GameSettings.Standard);
        }

        private void extendedButton_OnClick(Widget source)
        {
            UpdateSettings(GameSettings.Extended);
        }

        /// <summary>
        /// Copies a preset into the widgets. A floor size or experience multiplier of zero or below
        /// moves that slider to its minimum, the position its handler labels 'Auto'. The lives
        /// slider and the seed box are left unchanged.
        /// </summary>
        private void UpdateSettings(GameSettings settings)
        {
            levelSizeSlider.Value = settings.LevelSize;
            // The preset's Floor1Size drives the 'Floor 2 size' slider.
            floor2SizeSlider.Value = settings.Floor1Size > 0 ? settings.Floor1Size : floor2SizeSlider.Min;
            roomSizeSlider.Value = settings.RoomSize;
            expMultSlider.Value = settings.ExpMultiplier > 0 ? settings.ExpMultiplier : expMultSlider.Min;
            // QuickPlay, Standard and Quick map to 'Slightly common'; every other preset, such as
            // Extended, gets 'Default'.
            rareFrequency.SetValue(settings == GameSettings.QuickPlay || settings == GameSettings.Standard || settings == GameSettings.Quick ? "Slightly common" : "Default");
            cheatsCheck.Checked = settings.AllowCheats;
            guaranteedSpawnsCheck.Checked = settings.GuaranteedSpawns;
            cursedCheck.Checked = settings.CursedItems;
            irremovableCursedCheck.Checked = settings.IrremovableCursedItems;
            unidentifiedCheck.Checked = settings.UnidentifiedItems;
            trapsCheck.Checked = settings.Traps;
            possessLosCheck.Checked = settings.PossessionNeedsLos;
            allInnatesCheck.Checked = settings.AllInnatesAsImp;
            maggotCarrionCheck.Checked = settings.MaggotCarrion;
            narrativeBuffsCheck.Checked = settings.NarrativeBuffs;
        }
        /// <summary>
        /// Builds a new GameSettings from the widgets on every read, and Update reads it every
        /// frame while the window is visible. Each read returns a separate object.
        /// </summary>
        public GameSettings Settings
        {
            get
            {
                // Special slider positions are read from label text. 'Auto' becomes 0 for the
                // multiplier and the floor size. The lives pair becomes (false, -1) for
                // 'Permadeath', (true, -1) for 'Infinite', or (true, n) for n lives.
                GameSettings Settings = new GameSettings(
                    GameStyle.Custom,
                    levelSizeSlider.Value.Round(),
                    roomSizeSlider.Value.Round(),
                    expMultSlider.Label.Text.NotEmpty().EqualsIgnoreCase("Auto") ? 0 : expMultSlider.Value,
                    cheatsCheck.Checked,
                    floor2SizeSlider.Label.Text.NotEmpty().EqualsIgnoreCase("Auto") ? 0 : floor2SizeSlider.Value.Round(),
                    guaranteedSpawnsCheck.Checked,
                    unidentifiedCheck.Checked,
                    cursedCheck.Checked,
                    irremovableCursedCheck.Checked,
                    false,
                    trapsCheck.Checked,
                    possessLosCheck.Checked,
                    allInnatesCheck.Checked,
                    maggotCarrionCheck.Checked,
                    livesSlider.Label.Text.NotEmpty().EqualsIgnoreCase("Permadeath") ? false : true,
                    livesSlider.Label.Text.NotEmpty().EqualsIgnoreCase("Infinite") ? -1 : livesSlider.Value.Round(),
                    narrativeBuffsCheck.Checked);
                // A blank or whitespace-only seed leaves Seed and TextSeed as the GameSettings
                // constructor set them.
                if (!seedText.Text.Trim().IsNullOrEmpty())
                {
                    Int32 result;
                    // Numeric text is used directly, so "12345" gives seed 12345. Int32.TryParse
                    // with default styles also accepts surrounding spaces, so " 12345 " parses the
                    // same way.
                    if (Int32.TryParse(seedText.Text.NotEmpty(), out result))
                        Settings.Seed = result;
                    else
                    {
                        // Non-numeric text is trimmed and hashed, and the hash seeds a
                        // MersenneTwister whose first Next() becomes Seed. The trimmed text is
                        // stored as TextSeed.
                        String s = (seedText.Text ?? "").Trim();
                        Settings.Seed = new MersenneTwister(s.GetHashCode()).Next();
                        Settings.TextSeed = s;
                    }
                }
                // Every custom game is stamped with the newest generator version.
                Settings.GeneratorVersion = Engine.LatestGeneratorVersion;

                // Each branch stores Clone() of the matching Rarity preset rather than the static
                // instance itself. An unrecognised value falls back to Rarity.Default.
                switch (rareFrequency.Value)
                {
                    case "Extremely uncommon":
                        Settings.Rarity = Rarity.RaresExtremelyUncommon.Clone();
                        break;
                    case "Very uncommon":
                        Settings.Rarity = Rarity.RaresVeryUncommon.Clone();
                        break;
                    case "Uncommon":
                        Settings.Rarity = Rarity.RaresUncommon.Clone();
                        break;
                    case "Slightly uncommon":
                        Settings.Rarity = Rarity.RaresSlightlyUncommon.Clone();
                        break;
                    case "Default":
                        Settings.Rarity = Rarity.Default.Clone();
                        break;
                    case "Slightly common":
                        Settings.Rarity = Rarity.RaresSlightlyCommon.Clone();
                        break;
                    case "Common":
                        Settings.Rarity = Rarity.RaresCommon.Clone();
                        break;
                    case "Very common":
                        Settings.Rarity = Rarity.RaresVeryCommon.Clone();
                        break;
                    case "Extremely common":
                        Settings.Rarity = Rarity.RaresExtremelyCommon.Clone();
                        break;
                    default:
                        Settings.Rarity = Rarity.Default.Clone();
                        break;
                }

                // This runs last, after the seed, generator version and rarity are set, so
                // MatchesDefaultSettings is checked against the finished object.
                Settings.CountsTowardsGlobalStats = Settings.MatchesDefaultSettings;

                return Settings;
            }
        }
    }
}
