/*
 * Builds a hidden in-game menu of buttons stacked vertically and centered on the widget's x
 * coordinate, and exposes each button through a property so callers can attach handlers. Each
 * button is placed relative to the one before it, so the order of creation fixes the layout. Every
 * button added as a child gets the UI click sound.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MidBoss.GUI
{
    public class IngameMenu : Widget
    {
        public MenuButton NewGame
        {
            get;
            set;
        }
        public MenuButton Continue
        {
            get;
            set;
        }
        public MenuButton Options
        {
            get;
            set;
        }
        public MenuButton Statistics
        {
            get;
            set;
        }
        public MenuButton ExitToTitle
        {
            get;
            set;
        }
        public MenuButton Quit
        {
            get;
            set;
        }

        public IngameMenu(int x, int y, Font font)
            : base(new Rectangle(x, y, 1, 1))
        {
            // The menu starts hidden. Clipping is off because the centered buttons reach left of x
            // and past the widget's 1 px width.
            Hide(false);
            EnforceClipping = false;

            // New Game 
            NewGame = new MenuButton("New Game", font, font.DefaultSize,
                0, 0);

            MenuButton prevButton;

            // Continue
            prevButton = new MenuButton("Continue", font, font.DefaultSize,
                0, 0);

            // A negative X of half the width centers the button on the widget's x position.
            prevButton.SetX(-prevButton.Width / 2);
            AddChild(prevButton);

            // Sync
            Continue = prevButton;
            

            // Statistics 
            prevButton = new MenuButton("Statistics", font, font.DefaultSize,
                0, Calc.Round(prevButton.Y + (prevButton.Height * 0.9f)));
            
            // Each button starts at the previous button's Y plus 90% of its height, so the rows
            // overlap slightly. A 40 px button puts the next one 36 px lower.
            prevButton.SetX(-prevButton.Width / 2);
            AddChild(prevButton);

            // Sync
            Statistics = prevButton;
            

            // Options 
            prevButton = new MenuButton("Options", font, font.DefaultSize,
                0, Calc.Round(prevButton.Y + (prevButton.Height * 0.9f)));

            prevButton.SetX(-prevButton.Width / 2);
            AddChild(prevButton);

            // Sync
            Options = prevButton;

            // Exit to Title
            prevButton = new MenuButton("Exit to Title", font, font.DefaultSize,
                0, Calc.Round(prevButton.Y + (prevButton.Height * 0.9f)));

            prevButton.SetX(-prevButton.Width / 2);
            AddChild(prevButton);

            // Sync
            ExitToTitle = prevButton;

            // Quit 
            prevButton = new MenuButton("Quit", font, font.DefaultSize,
                0, Calc.Round(prevButton.Y + (prevButton.Height * 0.9f)));

            prevButton.SetX(-prevButton.Width / 2);
            AddChild(prevButton);

            // Sync
            Quit = prevButton;

            // Fix size 
            SetSize(1, prevButton.Y + prevButton.Height);

            // Runs after the height has been set to the bottom of the last button. Only MenuButton
            // children get the click sound, which is looked up once per button.
            foreach (Widget w in Children)
            {
                MenuButton button = w as MenuButton;
                if (button != null)
                {
                    Sound sound = Resources.GetSound("sound_ui_click");
                    button.ClickSound = sound;
                }
            }
        }
    }
}
