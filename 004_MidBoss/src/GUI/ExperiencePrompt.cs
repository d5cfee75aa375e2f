/*
 * Shows a prompt that asks the player how experienced they are with turn-based dungeon crawlers,
 * then applies a matching preset of options. The constructor measures a wrapped description label
 * and sets the window width from it. It then stacks four equal-width buttons, centered under the
 * label, and sets the height from the last button. Each click handler writes its preset both to
 * the options menu and to the live Engine fields, clears the show-prompt setting, saves the
 * options and closes the window. Center uses the final size that the constructor set.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using System;

namespace MidBoss.GUI
{
    public class ExperiencePrompt : MidBossWindow
    {
        /// <summary>
        /// The window starts at the origin with a 1 by 1 size. The constructor replaces that size
        /// with one measured from the content.
        /// </summary>
        public ExperiencePrompt()
            : base(Color.Black, 0, 0, 1, 1)
        {
            SetPadding(5);

            string label = "Please select your experience level with turn-based dungeon " +
                "crawlers. This will affect some default options like game speed, as well " +
                "as which tutorials are shown.";

            // Font has to be assigned before the measurement and the label below, because both
            // read it.
            Font = Engine.GUI.DefaultFont;

            // Measures the description as it wraps at the tooltip width limit, so the label box
            // fits the wrapped text.
            var size = Font.CalcDimensions(
                                            label,
                                            Font.DefaultSize,
                                            false,
                                            false,
                                            Engine.GUI.MaxToolTipWidth
                                          );

            var lblDescription = new Label(
                                            label,
                                            Font,
                                            0,
                                            0,
                                            size.X,
                                            size.Y,
                                            false,
                                            false,
                                            false,
                                            false
                                          );

            lblDescription.EnforceClipping = false;
            // Word wrap makes the label break its text inside the measured width, matching how the
            // text was measured.
            lblDescription.WordWrap = true;

            AddChild(lblDescription);

            // Resize ExperiencePrompt
            SetWidth(size.X + lblDescription.TextPadding.X + 10);

            // SetWidth must run before this line, because ClientWidth is read here to center the
            // button. For example, a ClientWidth of 400 puts the 150-wide button at x 125. The
            // height is one and a half line heights, so a line size of 20 gives 30.
            var beginnerButton = new ButtonWidget(
                                                    "Beginner",
                                                    Font,
                                                    (ClientWidth - 150) / 2,
                                                    lblDescription.Bottom + 15,
                                                    150,
                                                    Calc.Round(Font.GetLineSize() * 1.5)
                                                 );

            AddChild(beginnerButton);

            // The tooltip lists the same values that the click handler applies. Both are
            // hard-coded, so a change to one needs the same change in the other.
            beginnerButton.ToolTipEnabled = true;
            beginnerButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            beginnerButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
            beginnerButton.ToolTip.Text = "All tutorials and hints" + Environment.NewLine +
                                          "Movement duration: 0.20" + Environment.NewLine +
                                          "Turn delay: 0.1" + Environment.NewLine +
                                          "Pause for non-aggro creatures" + Environment.NewLine;

            // Each button's Y is read from the Bottom of the button above it plus a 5 pixel gap,
            // so the buttons must be built in this order.
            var intermediateButton = new ButtonWidget(
                                                        "Intermediate",
                                                        Font,
                                                        (ClientWidth - 150) / 2,
                                                        beginnerButton.Bottom + 5,
                                                        150,
                                                        Calc.Round(Font.GetLineSize() * 1.5)
                                                     );

            AddChild(intermediateButton);

            intermediateButton.ToolTipEnabled= true;
            intermediateButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            intermediateButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
            intermediateButton.ToolTip.Text = "Intermediate tutorials and hints only" + Environment.NewLine +
                                              "Movement duration: 0.16" + Environment.NewLine +
                                              "Turn delay: 0" + Environment.NewLine;

            var advancedButton = new ButtonWidget(
                                                    "Advanced",
                                                    Font,
                                                    (ClientWidth - 150) / 2,
                                                    intermediateButton.Bottom + 5,
                                                    150,
                                                    Calc.Round(Font.GetLineSize() * 1.5)
                                                 );

            AddChild(advancedButton);
            advancedButton.ToolTipEnabled = true;
            advancedButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            advancedButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
            advancedButton.ToolTip.Text = "Advanced tutorials and hints only" + Environment.NewLine +
                                          "Movement duration: 0.13" + Environment.NewLine +
                                          "Turn delay: 0" + Environment.NewLine;

            // This button stores the Advanced experience level, the same as the Advanced button,
            // but with a shorter movement duration and faster animation.
            var proButton = new ButtonWidget(
                                                    "MidBoss Pro",
                                                    Font,
                                                    (ClientWidth - 150) / 2,
                                                    advancedButton.Bottom + 5,
                                                    150,
                                                    Calc.Round(Font.GetLineSize() * 1.5)
                                                 );

            AddChild(proButton);
            proButton.ToolTipEnabled = true;
            proButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            proButton.ToolTip.Color = Engine.Colors.ToolTipBackground;
            proButton.ToolTip.Text = "Advanced tutorials and hints only" + Environment.NewLine +
                                     "Movement duration: 0.10" + Environment.NewLine +
                                     "Turn delay: 0" + Environment.NewLine +
                                     "Animation speed: 25% faster" + Environment.NewLine;

            // The height can only be set after every button is placed, since it is read from the
            // last button's Bottom plus the label's bottom padding and a 10 pixel margin.
            SetHeight(proButton.Bottom + lblDescription.TextPadding.Bottom + 10);

            beginnerButton.OnClick += beginnerButton_OnClick;
            intermediateButton.OnClick += intermediateButton_OnClick;
            advancedButton.OnClick += advancedButton_OnClick;
            proButton.OnClick += proButton_OnClick;
        }

        /// <summary>
        /// Each option is written twice: to Options.Menu so it gets saved, and to the matching
        /// Engine field so it takes effect now. All writes happen before Save, so the saved file
        /// holds the complete preset. Close comes last.
        /// </summary>
        void beginnerButton_OnClick(Widget source)
        {
            Options.Menu.SetOption("Experience level", TutorialMessages.ExperienceLevel.Beginner.ToStringInvariant());
            Engine.Experience = TutorialMessages.ExperienceLevel.Beginner;
            Options.Menu.SetOption("Movement duration", .2);
            // The menu gets the value in seconds as a double, and the engine gets it as a
            // TimeSpan. The two must be the same number, here 0.2 seconds.
            Engine.MoveDuration = TimeSpan.FromSeconds(.2);
            Options.Menu.SetOption("Turn delay", .1);
            Engine.TurnDelay = TimeSpan.FromSeconds(.1);
            Options.Menu.SetOption("Pause for non-aggro creatures", true);
            Engine.PauseNonAggro = true;
            // The show-prompt setting is cleared in both places, so the saved options record that
            // a level was chosen.
            Options.Menu.SetOption("Show experience prompt", false);
            Engine.ShowExperiencePrompt = false;
            Options.Save();
            Close();
        }

        /// <summary>
        /// Uses the same steps as the beginner handler, with a 0.16 second move, no turn delay and
        /// no pause for non-aggro creatures.
        /// </summary>
        void intermediateButton_OnClick(Widget source)
        {
            Options.Menu.SetOption("Experience level", TutorialMessages.ExperienceLevel.Intermediate.ToStringInvariant());
            Engine.Experience = TutorialMessages.ExperienceLevel.Intermediate;
            Options.Menu.SetOption("Movement duration", .16);
            Engine.MoveDuration = TimeSpan.FromSeconds(.16);
            // Written as 0d so the zero is passed as a double, the same type as the other duration
            // values.
            Options.Menu.SetOption("Turn delay", 0d);
            Engine.TurnDelay = TimeSpan.FromSeconds(0);
            Options.Menu.SetOption("Pause for non-aggro creatures", false);
            Engine.PauseNonAggro = false;
            Options.Menu.SetOption("Show experience prompt", false);
            Engine.ShowExperiencePrompt = false;
            Options.Save();
            Close();
        }

        /// <summary>
        /// Uses the same steps as the intermediate handler, with a shorter 0.13 second move.
        /// </summary>
        void advancedButton_OnClick(Widget source)
        {
            Options.Menu.SetOption("Experience level", TutorialMessages.ExperienceLevel.Advanced.ToStringInvariant());
            Engine.Experience = TutorialMessages.ExperienceLevel.Advanced;
            Options.Menu.SetOption("Movement duration", .13);
            Engine.MoveDuration = TimeSpan.FromSeconds(.13);
            Options.Menu.SetOption("Turn delay", 0d);
            Engine.TurnDelay = TimeSpan.FromSeconds(0);
            Options.Menu.SetOption("Pause for non-aggro creatures", false);
            Engine.PauseNonAggro = false;
            Options.Menu.SetOption("Show experience prompt", false);
            Engine.ShowExperiencePrompt = false;
            Options.Save();
            Close();
        }

        void proButton_OnClick(Widget source)
        {
            // Uses the Advanced level, so tutorials and hints match the Advanced button, as the
            // tooltip states.
            Options.Menu.SetOption("Experience level", TutorialMessages.ExperienceLevel.Advanced.ToStringInvariant());
            Engine.Experience = TutorialMessages.ExperienceLevel.Advanced;
            Options.Menu.SetOption("Movement duration", .1);
            Engine.MoveDuration = TimeSpan.FromSeconds(.1);
            Options.Menu.SetOption("Turn delay", 0d);
            Engine.TurnDelay = TimeSpan.FromSeconds(0);
            Options.Menu.SetOption("Pause for non-aggro creatures", false);
            Engine.PauseNonAggro = false;
            // Animation speed is written only to the options menu. No Engine field is assigned for
            // it in this handler.
            Options.Menu.SetOption("Animation speed", "25% Faster");
            Options.Menu.SetOption("Show experience prompt", false);
            Engine.ShowExperiencePrompt = false;
            Options.Save();
            Close();
        }

        /// <summary>
        /// Centers this window on the screen
        /// </summary>
        public void Center()
        {
            // Integer division centers the window. For example, a 1280-wide screen and a 400-wide
            // window give x 440.
            Point centeredPosition = new Point((Engine.GUI.ScreenWidth - Width) / 2, (Engine.GUI.ScreenHeight - Height) / 2);
            // SetPosition is only called when the window is not already at the centered point.
            if (Position != centeredPosition)
                SetPosition(centeredPosition);
        }
    }
}
