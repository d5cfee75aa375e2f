namespace MidBoss.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.Audio;
    using MidBoss.Combat;
    using MidBoss.Entities;
    using MidBoss.Entities.StatusEffects;
    using MidBoss.Environments;
    using MidBoss.GameModes;
    using MidBoss.GUI;
    using MidBoss.Items;
    using MidBoss.Items.Equipment.Randomized;
    using MidBoss.PC;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// Playing floor 1 in a running game (the MainGame the title screen starts, on the shared device): the wait key,
    /// keys that close a pop-up, throwing a cursed item that cannot come off, possessing a killed vessel and leaving it,
    /// and the game over music on the death card screen.
    /// </summary>
    [Collection("Graphics")]
    public partial class PlayTests : IDisposable
    {
        readonly GraphicsFixture fixture;

        public PlayTests(GraphicsFixture fixture)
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

        /// <summary>Runs frames until the condition holds (at most a few seconds of them).</summary>
        void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                fixture.Game.RunOneFrame();
            Assert.True(condition());
        }

        /// <summary>A new 1UP game started as the title screen starts it, its intro skipped, the player to move.</summary>
        MainGame NewGame()
        {
            // One dungeon for every run (a fresh seed sometimes puts a creature beside the imp, which takes its turn).
            var settings = GameSettings.CreateSettings(GameStyle.OneUP | GameStyle.Quick);
            settings.Seed = 1;
            var game = fixture.StartGameIntroSkipped(settings);
            FramesUntil(() => game.TurnHandler.PlayerInput);
            return game;
        }

        [Fact]
        public void WaitKey_FromTheFirstTurn_PassesTheTurn()
        {
            var game = NewGame();
            var player = (Player)Get(game, "player");
            int turns = player.Stats.TurnCount;

            // The wait key through the game's own bindings, at the cursor the game is in (no ability targeted yet).
            var keyboard = game.InputHandler.Keyboard;
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.Space));
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());

            FramesUntil(() => player.Stats.TurnCount > turns && game.TurnHandler.PlayerInput);
        }

        [Fact]
        public void KeyPressClosingAPopUp_IsEatenByThePopUp_ButEscapeStillReachesTheGame()
        {
            var game = NewGame();
            var player = (Player)Get(game, "player");
            var quickbar = (ItemQuickbar)Get(game, "itemQuickbar");
            var shortcut = quickbar.Children.OfType<ItemShortcut>().First();
            int turns = player.Stats.TurnCount;
            var keyboard = game.InputHandler.Keyboard;

            // The quickbar's context menu open, as dropping an item on a shortcut opens it: the wait key only closes it.
            quickbar.ShowContextMenu(shortcut);
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.Space));
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());
            for (int i = 0; i < 30; i++)
                fixture.Game.RunOneFrame();
            Assert.DoesNotContain(quickbar.ShortcutStyleMenu, Engine.GUI.Widgets);
            Assert.Equal(turns, player.Stats.TurnCount);

            // Escape closes it and goes on to the game, which opens its menu.
            quickbar.ShowContextMenu(shortcut);
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.Escape));
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());
            Assert.DoesNotContain(quickbar.ShortcutStyleMenu, Engine.GUI.Widgets);
            Assert.True(((IngameMenu)Get(game, "mainMenu")).Visible);
        }

        [Fact]
        public void EquippedCursedItem_ThrownFromTheQuickbar_StaysEquipped_AndThePlayerGetsTheTurnBack()
        {
            var game = NewGame();
            Engine.Settings.IrremovableCursedItems = true;
            var player = (Player)Get(game, "player");
            var level = (Level)Get(game, "level");
            var quickbar = (ItemQuickbar)Get(game, "itemQuickbar");
            var keyboard = game.InputHandler.Keyboard;
            var mouse = Mouse.GetState();

            // The imp's Throw in its first slot (as the forms window puts it), the first uncommon boots the generator
            // makes cursed on the imp, and on the first quickbar shortcut, made a throw shortcut from its menu.
            Assert.True(player.FormEquipAbility(player.CurrentForm, 0, "Throw", true));
            var boots = Enumerable.Range(0, 100).Select(seed => ItemFactory.CreateEquipment(new Random(seed), new RandomUncommonBoots(), 1, false, true))
                .First(b => b.IsCursed(false));
            Assert.True(player.Equipment.Equip(boots, out _, out _));
            var shortcut = quickbar.Children.OfType<ItemShortcut>().First();
            shortcut.Item = boots;
            quickbar.ShowContextMenu(shortcut);
            quickbar.ShortcutStyleMenu.MenuItems.Single(m => m.Text == "Throw item").Widget.Click();
            fixture.Game.RunOneFrame();

            // The quick items key held with the first ability key, the mouse over the tile, the confirm key: the equip
            // window will not drop the boots, and the throw ends there.
            void ThrowAt(Point tile)
            {
                int turns = player.Stats.TurnCount;
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.LeftControl));
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.LeftControl));
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.LeftControl, Keys.D1));
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());
                var at = game.Render.Camera.Transform(new Vector2(tile.X + 0.5f, tile.Y + 0.5f))
                    * new Vector2(game.Viewport.Width / (float)game.Width, game.Viewport.Height / (float)game.Height);
                Mouse.SetPosition((int)at.X, (int)at.Y);
                FramesUntil(() => game.Render.TargetPosition == tile);
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.Enter));
                keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());

                FramesUntil(() => player.Stats.TurnCount > turns && game.TurnHandler.PlayerInput && ItemShortcut.CanUseShortcuts);
                Assert.Contains(boots, player.Equipment);
                Assert.Null(boots.World);
            }

            // At an empty tile beside the imp, then at a rat there.
            var p = player.Mobile.Position;
            var spots = Enumerable.Range(-1, 3).SelectMany(dy => Enumerable.Range(-1, 3).Select(dx => new Point(p.X + dx, p.Y + dy)))
                .Where(q => q != p && level[q.X, q.Y].IsWalkable && !level.HasBlockers(q.X, q.Y, 1, 1, true, false, false)).ToList();
            ThrowAt(spots[0]);
            var rat = (IMobile)Spawner.SpawnEntity("Rat", level, spots[1].X, spots[1].Y);
            ThrowAt(rat.Position);
            Mouse.SetPosition(mouse.X, mouse.Y);
        }

        [Fact]
        public void KilledVessel_Possessed_HealsTheBodyAndKeepsTheLevelAndPoints_AndDepossessingKeepsThemToo()
        {
            var game = NewGame();
            var player = (Player)Get(game, "player");
            var level = (Level)Get(game, "level");
            var imp = player.Mobile;
            player.GainExperience(player.ExperienceToLevel, true);
            imp.Violence.BaseValue += 2;
            var p = imp.Position;
            var spot = Enumerable.Range(-1, 3).SelectMany(dy => Enumerable.Range(-1, 3).Select(dx => new Point(p.X + dx, p.Y + dy)))
                .First(q => q != p && level[q.X, q.Y].IsWalkable && !level.HasBlockers(q.X, q.Y, 1, 1, true, false, false));
            var rat = (IMobile)Spawner.SpawnEntity("Rat", level, spot.X, spot.Y);
            Assert.True(rat.Buffs.Add(new Vessel()));

            // The imp kills the vessel: experience, then the possess window; its Possess button.
            rat.TakeDamage((int)rat.Health.Max * 2, false, false, DamageType.Physical, default, imp);
            FramesUntil(() => Engine.GUI.Widgets.OfType<PossessWindow>().Any(w => w.Visible));
            Assert.True(player.Experience > 0);
            Engine.GUI.Widgets.OfType<PossessWindow>().Single(w => w.Visible).Accept();
            FramesUntil(() => player.Mobile == rat && game.TurnHandler.PlayerInput);

            Assert.Equal(rat.Health.Max, rat.Health.Current);
            Assert.True(rat.Health.Current > 0);
            Assert.Equal(2, (int)rat.Level);
            Assert.Equal(imp.Violence.BaseValue, rat.Violence.BaseValue);
            Assert.Equal(imp.Relentlessness.BaseValue, rat.Relentlessness.BaseValue);

            // The depossess key asks first; accepted, the imp comes back with them.
            player.StartDepossess();
            Engine.GUI.Widgets.OfType<MasterWindow>().Single(w => w.Visible).Accept();
            FramesUntil(() => player.Mobile is Imp && game.TurnHandler.PlayerInput);
            Assert.Equal(2, (int)player.Mobile.Level);
            Assert.Equal(imp.Violence.BaseValue, player.Mobile.Violence.BaseValue);
        }

        [Fact]
        public void MusicThatEnds_StopsWithoutBreakingTheAudioUpdate_AndPlaysAgainFromTheStart()
        {
            // A track that is not looped (the game over music) ending while it plays: MonoGame asks it for buffers
            // and reads the instance again once it has answered.
            var stream = new VorbisStream(Path.Combine("data", "silence4s.ogg"));
            try
            {
                stream.Play();
                var watch = Stopwatch.StartNew();
                while (!stream.Stopped && watch.Elapsed < TimeSpan.FromSeconds(30))
                {
                    FrameworkDispatcher.Update();
                    Thread.Sleep(5);
                }
                FrameworkDispatcher.Update();
                Assert.True(stream.Stopped);

                // Played again as MidBoss Classic's music plays a track (Prepare, then Play): from its start.
                stream.Prepare();
                stream.Play();
                FrameworkDispatcher.Update();
                Assert.False(stream.Stopped);
            }
            finally
            {
                stream.Dispose();
            }
        }
    }
}
