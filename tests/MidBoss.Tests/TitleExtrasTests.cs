/*
 * Tests the title screen's and the in-game menu's extras on the shared game of the Graphics
 * collection, most tests putting back in a finally block the static state they change: Engine
 * settings and flags, Options.Menu, options files and GUI widgets. The screenshot test waits
 * through NewFile on the file that a separate thread writes. The options tests rebuild the options
 * screen to read back what was saved. The death card test writes a card to disk and drives the
 * cards window and its New Game+ dialog by clicking. The Void Portal test plays a run down to the
 * boss floor frame by frame through FramesUntil. Get and Call, from NonPublic, are given an object
 * and a member name.
 */
namespace MidBoss.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Galsavel.Framework.Xml;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.GUI;
    using Galsavel.Framework.Xna.GUI.Widgets;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MidBoss.Convo;
    using MidBoss.Entities;
    using MidBoss.Environments;
    using MidBoss.GameModes;
    using MidBoss.Graphics.DeathCard;
    using MidBoss.GUI;
    using MidBoss.PC;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// The title screen's extras and the in-game menu's: screenshots, the options screen's sliders, the death cards window,
    /// and the way to a victory card through the Void Portal.
    /// </summary>
    [Collection("Graphics")]
    public class TitleExtrasTests
    {
        readonly GraphicsFixture fixture;

        public TitleExtrasTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        static ButtonWidget Button(Widget parent, string text)
        {
            // Single fails when no direct child, or more than one, carries the text.
            return parent.Children.OfType<ButtonWidget>().Single(b => b.Text == text);
        }

        /// <summary>The file the screenshot thread writes, once it has stopped growing.</summary>
        static byte[] NewFile(string directory, string[] before)
        {
            // Up to 100 rounds of 100 ms each; a file not in the before list counts only once its
            // length is nonzero and unchanged over 300 ms, so a half-written file is not read.
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(100);
                string file = Directory.GetFiles(directory).Except(before).FirstOrDefault();
                if (file != null)
                {
                    long length = new FileInfo(file).Length;
                    Thread.Sleep(300);
                    if (length > 0 && length == new FileInfo(file).Length)
                    {
                        return File.ReadAllBytes(file);
                    }
                }
            }
            throw new TimeoutException("No screenshot was written to " + directory);
        }

        [Fact]
        public void ScreenshotIsWrittenAsJpegOrAsPngUnderScreenshots()
        {
            string directory = Engine.GetScreenshotPath();
            try
            {
                foreach (bool png in new[] { false, true })
                {
                    // JPEG first, then PNG, each into the same screenshot folder.
                    Engine.SetPngScreenshots(png, fixture.Game);
                    // Files already there are listed so that only the new one is picked up.
                    string[] before = Directory.GetFiles(directory);
                    fixture.Game.Mode.TakeScreenshot();
                    fixture.Game.RunOneFrame();
                    byte[] header = NewFile(directory, before).Take(4).ToArray();
                    // Four leading bytes are taken, but for JPEG only three of them are compared.
                    Assert.Equal(png ? new byte[] { 0x89, 0x50, 0x4E, 0x47 } : new byte[] { 0xFF, 0xD8, 0xFF }, header.Take(png ? 4 : 3));
                }
            }
            finally
            {
                // Put back to false so later tests take JPEG screenshots.
                Engine.SetPngScreenshots(false, fixture.Game);
            }
        }

        [Fact]
        public void ExperienceLevelsMovementDurationIsKeptByTheOptionsScreen()
        {
            var game = fixture.Game;
            var prompt = new ExperiencePrompt();
            game.GUI.Add(prompt);
            prompt.ShowDialog(false);
            try
            {
                // The click is expected to leave a movement duration of 0.13 seconds in
                // options.xml, which only the rebuilt screen below can show.
                Button(prompt, "Advanced").Click();
                // The options screen made anew over options.xml, as at the next start
                Options.CreateMenu(game.GUI, game.Content, game, source => { }, new Point(1280, 720), null);
                // Compared to six decimal places because the value comes back as a double.
                Assert.Equal(0.13, (double)Options.Menu.Options.Single(o => o.Key == "Movement duration").Value, 6);
                Assert.Equal(TimeSpan.FromSeconds(0.13), Engine.MoveDuration);
            }
            finally
            {
                // The saved options are deleted and the screen is rebuilt from no file, so 0.13
                // does not reach later tests.
                foreach (string file in Directory.GetFiles(fixture.UserPath, "options*.xml"))
                {
                    File.Delete(file);
                }
                Options.CreateMenu(game.GUI, game.Content, game, source => { }, new Point(1280, 720), null);
            }
        }

        [Fact]
        public void WindowModeOptionIsWindowedByDefaultAndSwitchesToAFullscreenResolution()
        {
            var game = fixture.Game;
            // The options screen made anew on a 720p desktop, the screen's fullscreen mode larger than it
            Options.CreateMenu(game.GUI, game.Content, game, source => { }, new Point(1280, 720), null);
            try
            {
                var mode = Options.Menu.Options.Single(o => o.Key == "Window mode");
                Assert.Equal("Window mode", mode.Text);
                Assert.Equal("Windowed", mode.Value);
                mode.Value = "Fullscreen";
                // Switching to fullscreen must leave the resolution on a value that its own list
                // offers.
                Assert.Contains(Options.Resolution.Value, Options.Resolution.Options);
            }
            finally
            {
                Options.CreateMenu(game.GUI, game.Content, game, source => { }, new Point(1280, 720), null);
            }
        }

        [Fact]
        public void CustomGameOnAutoExperienceScalesTheMultiplierDownForLargerLevels()
        {
            // The title screen's custom game window, experience left on Auto, the level size moved to 8
            var levelSize = (Slider)Get(GameSettings.CustomGameWindow, "levelSizeSlider");
            double size = levelSize.Value;
            try
            {
                levelSize.Value = 8;
                // The default 7x7 rooms' experience spread over 8x8
                Assert.Equal(49.0 / 64 * GameSettings.Default.ExpMultiplier, GameSettings.CustomGameWindow.Settings.ExpMultiplier, 6);
            }
            finally
            {
                // Restored so later tests see the slider as it was.
                levelSize.Value = size;
            }
        }

        [Fact]
        public void GraveGoodsWindowCancelledKeepsTheRunsUnidentifiedItems()
        {
            var gui = fixture.Game.GUI;
            var settings = Engine.Settings;
            // Engine.Settings is static; its old value is kept above and put back in finally.
            Engine.Settings = GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick);
            // As the title's SelectGraveGoods shows it before a new run
            var window = new GraveGoodsWindow(fixture.Game.Content, new List<CardInfo>());
            gui.Add(window);
            window.Hide(false);
            window.Show();
            try
            {
                Button(window, "Cancel").Click();
                // Cancelling must not clear the run's unidentified items setting.
                Assert.True(Engine.Settings.UnidentifiedItems);
            }
            finally
            {
                Engine.Settings = settings;
                gui.Remove(window);
            }
        }

        [Fact]
        public void DeathCardsWindowShowsAVictoryCardReplaysItAsNewGamePlusAndDeletesIt()
        {
            // A victory card as the death card screen saves it: the run's header with name, date and cause, hidden in its pixels;
            // its game had two extra lives, and its player a rat's form and an upgrade
            var cardSettings = Engine.Settings.Clone();
            cardSettings.Style = GameStyle.Custom;
            cardSettings.CanRespawn = true;
            // Two lives, which the New Game+ dialog shows as "currently 2".
            cardSettings.Lives = 2;
            string upgrade = "Backpack";
            // One Rat form and one upgrade named by upgrade, which the replay must hand back
            // unchanged.
            var root = new XElement("Save", new XAttribute("seed", 4321), cardSettings.ToXml(),
                new XElement("Player", new XElement("Forms", new Form(new Rat()).ToXml()), new XElement("Upgrades", new XElement("Upgrade", upgrade))));
            root.Add("Boss".ToXml("playerName"));
            root.Add(new DateTime(2024, 5, 6, 7, 8, 0, DateTimeKind.Utc).ToXml("gameDate"));
            var cause = DeathCardMode.GetCauseOfDeath("victory").ToXml("causeOfDeath");
            // The attribute marks this cause as a victory.
            cause.Add(new XAttribute("victory", true));
            root.Add(cause);
            byte[] data;
            using (var stream = new MemoryStream())
            {
                // The DeflateStream is disposed before ToArray so its last compressed block is
                // written; MemoryStream.ToArray still works on the stream that disposal closed.
                using (var deflate = new DeflateStream(stream, CompressionMode.Compress))
                {
                    byte[] bytes = root.GetXDocumentBytes();
                    deflate.Write(bytes, 0, bytes.Length);
                }
                data = stream.ToArray();
            }
            // An 80 by 100 picture of a single colour for the card's face.
            var texture = new Texture2D(fixture.Game.GraphicsDevice, 80, 100);
            texture.SetData(Enumerable.Repeat(Color.SlateBlue, 80 * 100).ToArray());
            string path = Path.Combine(Engine.GetCardsPath(), "boss-victory.png");
            Card.EncodeAndSave(new SourceTexture(texture), path, data);

            var gui = fixture.Game.GUI;
            var window = new DeathCardsWindow(fixture.Game.Content);
            gui.Add(window);
            window.Hide(false);
            // Kept so the finally block can put Engine.Seed back after the replay.
            int seed = Engine.Seed;
            try
            {
                // As the title's Death Cards item and a card dropped on the window show it
                window.Show(false);
                window.ShowCard(path);
                // The info label is the visible one whose first line is the player's name.
                var info = window.Children.OfType<Label>().Single(l => l.Visible && l.Text.StartsWith("Boss\n"));
                Assert.Contains("void keeper", info.Text);
                // The label must end inside the window's client area.
                Assert.True(info.X + info.Width <= window.ClientWidth);

                bool? newGamePlus = null;
                GameSettings replayed = null;
                List<MidBoss.Items.IItem> keptUpgrades = null;
                List<Form> keptForms = null;
                // The handler keeps four of its seven arguments for the asserts below.
                window.OnReplay += (settings, equipment, inventory, upgrades, forms, plus, boost) =>
                    (newGamePlus, replayed, keptUpgrades, keptForms) = (plus, settings, upgrades, forms);
                Button(window, "New Game+").Click();
                var dialog = gui.Widgets.OfType<NewGamePlusDialog>().Single();
                // The dialog's labels sit one level down; clicking this one chooses to reset the
                // lives.
                dialog.Children.SelectMany(c => c.Children).OfType<Label>().Single(l => l.Text == "Reset lives, currently 2").Click();
                Button(dialog, "OK").Click();
                Assert.True(newGamePlus);
                // Lives come back as Standard's value rather than the card's 2.
                Assert.Equal(GameSettings.Standard.Lives, replayed.Lives);
                Assert.Equal(upgrade, Assert.Single(keptUpgrades).Name);
                Assert.Equal("Rat", Assert.Single(keptForms).FormName);

                Button(window, "Delete").Click();
                Assert.False(File.Exists(path));
            }
            finally
            {
                Engine.Seed = seed;
                File.Delete(path);
                // ToList takes a snapshot, so widgets can be removed while looping.
                foreach (var widget in gui.Widgets.Where(w => w == window || w is NewGamePlusDialog).ToList())
                {
                    gui.Remove(widget);
                }
            }
        }

        /// <summary>Runs frames until the condition holds (at most a few seconds of them), moving conversations on.</summary>
        void FramesUntil(Func<bool> condition)
        {
            // At most 600 frames run; an active conversation is moved on each frame so it can't
            // hold the game, and the assertion after the loop fails the test if the condition
            // never held.
            for (int i = 0; i < 600 && !condition(); i++)
            {
                if (Conversation.IsActive)
                    Conversation.Next();
                fixture.Game.RunOneFrame();
            }
            Assert.True(condition());
        }

        [Fact]
        public void VoidPortal_WalkedIntoAndEntered_RunsTheCreditsToAVictoryCard_AndDeletesTheSave()
        {
            // Tutorial.Enabled is static and is turned back on in finally.
            Tutorial.Enabled = false;
            var game = fixture.StartGame(GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick));
            try
            {
                // Waits until the turn handler exists and accepts the player's input.
                FramesUntil(() => game.TurnHandler != null && game.TurnHandler.PlayerInput);
                // Immortality keeps the player alive down the floors, and it is cleared in
                // finally.
                Engine.Immortality = true;
                while (!(Get(game, "level") is BossFloor))
                {
                    // After each FloorDown, the loop waits for the player's input again.
                    Call(game, "FloorDown");
                    FramesUntil(() => game.TurnHandler.PlayerInput);
                }
                string saveFile = Path.Combine(Engine.GetSavePath(false), "save.zip");
                // The run's save.zip must exist before the portal is used, so that its deletion
                // afterwards can be checked.
                FramesUntil(() => File.Exists(saveFile));

                // The imp beside the portal, the portal in sight (drawn); walked into, the mover asks the portal.
                var player = (Player)Get(game, "player");
                var portal = ((Level)Get(game, "level")).FindEntity(typeof(VoidPortal));
                // Y + 1 puts the player on the tile right below the portal.
                player.Mobile.SetPosition(new Point(portal.X, portal.Y + 1));
                fixture.Game.RunOneFrame();
                ((IInteractible)portal).Interact();
                // Single fails unless exactly one visible prompt is open.
                Engine.GUI.Widgets.OfType<FinishGamePrompt>().Single(w => w.Visible).Accept();

                // Mid's line, the walk into the portal, then the credits; the run is over, its save gone.
                FramesUntil(() => fixture.Game.Mode is Credits);
                Assert.False(File.Exists(saveFile));

                // After them, the victory's death card.
                var next = Assert.IsType<DeathCardMode>(Get(fixture.Game.Mode, "nextMode"));
                Assert.Equal("victory", Get(next, "deathSource"));
            }
            finally
            {
                Engine.Immortality = false;
                Tutorial.Enabled = true;
                // The walk into the portal is still playing when the credits take over: not for the next test's game.
                MidBoss.Combat.ActiveActions.Clear();
                // The title screen is switched in and one frame is run, so the next test starts
                // from the title.
                fixture.Game.SwitchMode(new Titlescreen(fixture.Game));
                fixture.Game.RunOneFrame();
            }
        }
    }
}
