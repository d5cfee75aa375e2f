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
    using MidBoss.Convo;
    using MidBoss.Entities;
    using MidBoss.GameModes;
    using MidBoss.Graphics.DeathCard;
    using MidBoss.GUI;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// Issue 16: the death card screen after a Hardcore death, in a running game.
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

        [Fact]
        public void NameAndUnlockedThemeChosen_SaveWritesTheCardWithThem()
        {
            // A Hardcore game over hands its save to the death card screen (MainGame.PlayerDeath); the floppy disk
            // has unlocked the MidBoss Classic theme.
            var game = fixture.StartGame(GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick));
            fixture.Game.RunOneFrame();
            for (int i = 0; i < 100 && Conversation.IsActive; i++)
            {
                Conversation.Cancel();
                fixture.Game.RunOneFrame();
            }
            if (!Engine.TotalsStats.UnlockedThemes.Contains("MidBoss Classic"))
                Engine.TotalsStats.UnlockedThemes.Add("MidBoss Classic");
            var mode = new DeathCardMode(fixture.Game, (Environments.SaveFile)Get(game, "save"), null, Color.Red, "self");
            // RunOneFrame ends a run each frame (Manager.EndRun -> Card.Exit): the card renderer is set up again before drawing.
            var content = (Galsavel.Framework.Xna.ContentManagerEx)fixture.Game.Content;
            Card.Init(content);
            fixture.Game.SwitchMode(mode);
            fixture.Game.RunOneFrame();
            // Escape skips the card's intro.
            var keyboard = ((InputHandler)Get(mode, "inputHandler")).Keyboard;
            keyboard.HandleEvents(TimeSpan.Zero, 0, true, new KeyboardState(Keys.Escape));
            keyboard.HandleEvents(TimeSpan.Zero, 0, true, new KeyboardState());

            // The name typed, the theme picked from the list, Save.
            var container = (Widget)Get(mode, "widgetContainer");
            Card.Init(content);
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
    }
}
