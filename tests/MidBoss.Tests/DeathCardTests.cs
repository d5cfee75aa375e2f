namespace MidBoss.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Galsavel.Framework.Xna.GUI;
    using Galsavel.Framework.Xna.GUI.Widgets;
    using Galsavel.Framework.Xna.Input;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.Entities;
    using MidBoss.GameModes;
    using MidBoss.Graphics.DeathCard;
    using MidBoss.GUI;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// The death card screen after a Hardcore death, in a running game.
    /// </summary>
    [Collection("Graphics")]
    public class DeathCardTests : IDisposable
    {
        readonly GraphicsFixture fixture;

        public DeathCardTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
            Tutorial.Enabled = false;
        }

        public void Dispose()
        {
            Tutorial.Enabled = true;
            fixture.Game.SwitchMode(new Titlescreen(fixture.Game));
            fixture.Game.RunOneFrame();
        }

        /// <summary>
        /// The death card screen as a Hardcore game over opens it (MainGame.PlayerDeath hands it the save), its intro
        /// skipped with Escape.
        /// </summary>
        DeathCardMode OpenCard()
        {
            var game = fixture.StartGameIntroSkipped(GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick));
            var mode = new DeathCardMode(fixture.Game, (Environments.SaveFile)Get(game, "save"), null, Color.Red, "self");
            // RunOneFrame ends a run each frame (Manager.EndRun -> Card.Exit): the card renderer is set up again before drawing.
            Card.Init(fixture.Game.Content);
            fixture.Game.SwitchMode(mode);
            fixture.Game.RunOneFrame();
            // Escape skips the card's intro.
            var keyboard = ((InputHandler)Get(mode, "inputHandler")).Keyboard;
            keyboard.HandleEvents(TimeSpan.Zero, 0, true, new KeyboardState(Keys.Escape));
            keyboard.HandleEvents(TimeSpan.Zero, 0, true, new KeyboardState());
            return mode;
        }

        [Fact]
        public void NameAndUnlockedThemeChosen_SaveWritesTheCardWithThem()
        {
            // The floppy disk has unlocked the MidBoss Classic theme.
            if (!Engine.TotalsStats.UnlockedThemes.Contains("MidBoss Classic"))
                Engine.TotalsStats.UnlockedThemes.Add("MidBoss Classic");
            var mode = OpenCard();

            // The name typed, the theme picked from the list, Save.
            var container = (Widget)Get(mode, "widgetContainer");
            Card.Init(fixture.Game.Content);
            var themes = container.Children.OfType<LockingListWidget<string>>().Single();
            themes.SetValue("MidBoss Classic");
            Assert.Equal("MidBoss Classic", themes.Value);
            ((TextBox)Get(mode, "nameText")).Text = "Tester";
            container.Children.SelectMany(c => c.Children).OfType<ButtonWidget>().Single(b => b.Text == "Save").Click();

            var file = Directory.GetFiles(Engine.GetCardsPath(), "tester-*.png").Single();
            var card = Card.LoadCardTexture(file);
            DeathCardsWindow.GetNameDateTime("noname", card, out var name, out _, out _);
            Assert.Equal("Tester", name);
            // The card is drawn on the theme's base (its flat colour; the two low bits of each colour carry data).
            var pixel = new Color[1];
            card.GetData<Color>(new Rectangle(4, 4, 1, 1), pixel, 0, 1);
            Assert.Equal(new Color(30, 50, 120).PackedValue & 0xFFFCFCFC, pixel[0].PackedValue & 0xFFFCFCFC);
            File.Delete(file);
            Engine.TotalsStats.UnlockedThemes.Remove("MidBoss Classic");
        }

        [Fact]
        public void SaveDialogCancelledWithTheMouseOverTheCard_TheCardShrinksBackOnceTheMouseLeavesIt()
        {
            var mode = OpenCard();
            var card = (DeathCardWidget)Get(mode, "cardWidget");
            var nameText = (TextBox)Get(mode, "nameText");

            // Frames of the GUI as the screen runs them (Timing, then the GUI with the mouse), 1/60 s apart.
            var time = Galsavel.Framework.Xna.Timing.GameTime;
            void MouseAt(Point at, ButtonState left, int frames)
            {
                for (int i = 0; i < frames; i++)
                {
                    time += TimeSpan.FromSeconds(1 / 60.0);
                    Galsavel.Framework.Xna.Timing.SetRealTime(time);
                    Galsavel.Framework.Xna.Timing.SetGameTime(time);
                    Engine.GUI.Update(time, new MouseState(at.X, at.Y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                }
            }

            // Return with the mouse off the card: the save dialog, its Cancel over the card.
            var off = new Point(0, Engine.GUI.Viewport.Height - 1);
            MouseAt(off, ButtonState.Released, 2);
            Call(mode, "Confirm");
            var dialog = Engine.GUI.Widgets.OfType<CardSaveDiscardDialog>().Single();
            var cancel = dialog.Children.OfType<ButtonWidget>().Single(b => b.Text == "Cancel").GetScreenArea().Center;
            Assert.True(card.GetScreenArea().Contains(cancel));

            // Cancel clicked; the mouse stays on the card, which grows and hides the controls.
            MouseAt(cancel, ButtonState.Released, 2);
            MouseAt(cancel, ButtonState.Pressed, 2);
            MouseAt(cancel, ButtonState.Released, 2);
            Assert.DoesNotContain(dialog, Engine.GUI.Widgets);
            MouseAt(new Point(cancel.X + 3, cancel.Y + 3), ButtonState.Released, 60);
            Assert.True(card.Width > card.SmallArea.Width);
            Assert.False(nameText.IsVisible());

            // The mouse off the card: it is back at its small size, with the Name box.
            MouseAt(off, ButtonState.Released, 60);
            Assert.Equal(card.SmallArea, card.WindowArea);
            Assert.True(nameText.IsVisible());
        }
    }
}
