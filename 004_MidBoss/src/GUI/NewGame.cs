/*
 * Builds a hidden new-game menu of four mode buttons stacked top to bottom and a smaller Back
 * button. Each mode button has a black frame with a one-line description that shows while the
 * pointer is over the button. Only after every child exists does the menu size itself, to the
 * widest button by the bottom of Back. It then right-aligns the buttons, gives them a click sound,
 * and moves the description frames to its right, hidden. The buttons are exposed as properties; no
 * click handling happens here.
 */
using System.Linq;
using Microsoft.Xna.Framework;

using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace MidBoss.GUI
{
    public class NewGameMenu : Widget
    {
        public MenuButton Hardcore { get; set; }
        public MenuButton OneUP { get; set; }
        public MenuButton Narrative { get; set; }
        public MenuButton Custom { get; set; }
        public MenuButton Back { get; set; }

        /// <summary>
        /// The 1×1 rectangle is a placeholder; the real size is set by SetSize once every child is
        /// placed.
        /// </summary>
        public NewGameMenu(int x, int y, Galsavel.Framework.Xna.Fonts.Font font)
            : base(new Microsoft.Xna.Framework.Rectangle(x, y, 1, 1))
        {
            Hide(false);
            EnforceClipping = false;

            MenuButton button = new MenuButton("Hardcore Mode", font, font.DefaultSize);
            AddChild(button);
            Hardcore = button;

            // The frame is as tall as the button at its minimum scale and is bottom-aligned with
            // it; its x and width are replaced in the final layout loop.
            FrameWidget frame = new FrameWidget(Color.Black,
                0, button.Y,
                Engine.GUI.MaxToolTipWidth, Calc.Round(button.Height * button.MinScale)
            );
            frame.SetY(button.Bottom - frame.Height);

            // The label first fills the frame so the text can wrap. Padding is zeroed so TextSize
            // is measured bare, then set evenly so the text sits centred vertically; a 40 px frame
            // with 24 px text gives 8 px padding. Finally the label is narrowed to the text width
            // plus TextPadding.X.
            var fl = new Label("Start over from the beginning if you die. The traditional way to play.", Engine.GUI.DefaultFont, 0, 0, frame.Width, frame.Height, false, false, false, false);
            fl.WordWrap = true;
            fl.TextPadding = Padding.Zero;
            fl.TextPadding = new Padding((frame.Height - fl.TextSize.Y) / 2);
            fl.SetWidth(fl.TextSize.X + fl.TextPadding.X);
            frame.AddChild(fl);

            AddChild(frame);

            // A fresh local per button matters because lambdas capture variables, not values;
            // capturing the reused frame variable would make every button toggle the last frame.
            FrameWidget hardcoreFrame = frame;
            button.OnMouseOver += (source, mx, my) =>
            {
                hardcoreFrame.Show();
            };
            button.OnMouseOut += (source, mx, my) =>
            {
                hardcoreFrame.Hide();
            };

            // Each mode button starts one button height below the previous one's Y.
            button = new MenuButton("1UP Mode", font, font.DefaultSize, 0, Calc.Round(button.Y + button.Height * 1.0f));
            AddChild(button);
            OneUP = button;

            frame = new FrameWidget(Color.Black,
                0, button.Y,
                Engine.GUI.MaxToolTipWidth, Calc.Round(button.Height * button.MinScale)
            );
            frame.SetY(button.Bottom - frame.Height);

            // The life count comes from GameSettings.Standard, so this text changes with that
            // setting.
            fl = new Label(string.Format("Start the game with {0} extra lives, and find more along the way.", GameSettings.Standard.Lives), Engine.GUI.DefaultFont, 0, 0, frame.Width, frame.Height, false, false, false, false);
            fl.WordWrap = true;
            fl.TextPadding = Padding.Zero;
            fl.TextPadding = new Padding((frame.Height - fl.TextSize.Y) / 2);
            fl.SetWidth(fl.TextSize.X + fl.TextPadding.X);
            frame.AddChild(fl);

            AddChild(frame);

            FrameWidget oneUPFrame = frame;
            button.OnMouseOver += (source, mx, my) =>
            {
                oneUPFrame.Show();
            };
            button.OnMouseOut += (source, mx, my) =>
            {
                oneUPFrame.Hide();
            };

            button = new MenuButton("Narrative Mode", font, font.DefaultSize, 0, Calc.Round(button.Y + button.Height * 1.0f));
            AddChild(button);
            Narrative = button;

            frame = new FrameWidget(Color.Black,
                0, button.Y,
                Engine.GUI.MaxToolTipWidth, Calc.Round(button.Height * button.MinScale)
            );
            frame.SetY(button.Bottom - frame.Height);

            fl = new Label("Infinite respawns and permanent buffs to explore the game at your leisure.", Engine.GUI.DefaultFont, 0, 0, frame.Width, frame.Height, false, false, false, false);
            fl.WordWrap = true;
            fl.TextPadding = Padding.Zero;
            fl.TextPadding = new Padding((frame.Height - fl.TextSize.Y) / 2);
            fl.SetWidth(fl.TextSize.X + fl.TextPadding.X);
            frame.AddChild(fl);

            AddChild(frame);

            FrameWidget narrativeFrame = frame;
            button.OnMouseOver += (source, mx, my) =>
            {
                narrativeFrame.Show();
            };
            button.OnMouseOut += (source, mx, my) =>
            {
                narrativeFrame.Hide();
            };

            button = new MenuButton("Custom Game", font, font.DefaultSize, 0, Calc.Round(button.Y + button.Height * 1.0f));
            AddChild(button);
            Custom = button;

            frame = new FrameWidget(Color.Black,
                0, button.Y,
                Engine.GUI.MaxToolTipWidth, Calc.Round(button.Height * button.MinScale)
            );
            frame.SetY(button.Bottom - frame.Height);

            fl = new Label("Play the way you want with a completely customized gameplay experience.", Engine.GUI.DefaultFont, 0, 0, frame.Width, frame.Height, false, false, false, false);
            fl.WordWrap = true;
            fl.TextPadding = Padding.Zero;
            fl.TextPadding = new Padding((frame.Height - fl.TextSize.Y) / 2);
            fl.SetWidth(fl.TextSize.X + fl.TextPadding.X);
            frame.AddChild(fl);

            AddChild(frame);

            FrameWidget customGameFrame = frame;
            button.OnMouseOver += (source, mx, my) =>
            {
                customGameFrame.Show();
            };
            button.OnMouseOut += (source, mx, my) =>
            {
                customGameFrame.Hide();
            };

            // Back is drawn at three-quarter font size with a 1.2× gap, which separates it from
            // the mode buttons.
            button = new MenuButton("Back", font, font.DefaultSize * 0.75f, 0, Calc.Round(button.Y + button.Height * 1.2f));
            AddChild(button);
            Back = button;

            // Width is that of the widest MenuButton; height reaches the bottom of Back, which is
            // the last button placed.
            SetSize(Calc.Max(children
                .Where<Widget>(c => c is MenuButton)
                .Select<Widget, int>(c => c.Width)
                .ToArray()
            ), button.Y + button.Height);


            foreach (var c in Children)
            {
                var menuButton = c as MenuButton;
                if (menuButton != null)
                {
                    // Shifts each button right by half the width it loses at MinScale. For
                    // example, with menu width 200, button 180 and MinScale 0.9, delta is 18 and x
                    // = 200 − 180 + 9 = 29.
                    int delta = c.Width - Calc.Round(c.Width * menuButton.MinScale);
                    c.SetX(Width - c.Width + delta / 2);

                    var sound = Resources.GetSound("sound_ui_click");
                    menuButton.ClickSound = sound;
                }
                else if (c is FrameWidget)
                {
                    var frameWidget = (FrameWidget)c;
                    // Frames sit 15 px right of the menu and shrink to their label, their first
                    // child, before being hidden until hover.
                    c.SetX(Width + 15);
                    c.SetWidth(c.Children[0].Width);

                    frameWidget.Hide(false);
                }
            }
        }
    }
}
