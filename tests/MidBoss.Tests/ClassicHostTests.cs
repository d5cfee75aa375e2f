/*
 * Runs MidBoss Classic through MBCGameProvider over the shared fixture's device and font. Start
 * registers the provider before constructing the game. Frame makes one Run call inside a device
 * state change and then clears the font's surfaces, and Press spends two frames on each key. Each
 * test instance points the engine's user files at a new folder and puts the fixture's folder back
 * on Dispose.
 */
namespace MidBoss.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Galsavel.Framework.Xna;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.MBClassic;
    using MidBossClassic;
    using Xunit;
    using ClassicGame = MidBossClassic.Game;

    /// <summary>
    /// MidBoss Classic hosted as MBClassicContainer hosts it: MBCGameProvider over the game's device
    /// and its "MidBoss Classic" font, key events as the container sends them, one frame at a time.
    /// </summary>
    [Collection("Graphics")]
    public class ClassicHostTests : IDisposable
    {
        readonly GraphicsFixture fixture;
        readonly string userPath;

        public ClassicHostTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
            // The Guid suffix makes the folder unique to each test instance, so one test never
            // continues from another test's save.db.
            userPath = Path.Combine(fixture.UserPath, "classic" + Guid.NewGuid().ToString("N"));
            MidBoss.Engine.UserFileOverridePath = userPath;
        }

        public void Dispose()
        {
            MidBoss.Engine.UserFileOverridePath = fixture.UserPath;
        }

        MBCGameProvider Start(out ClassicGame game)
        {
            var provider = new MBCGameProvider(fixture.Game.Services, fixture.Game.GraphicsDevice, Resources.GetFont("MidBoss Classic"));
            ClassicGame.InitProvider(provider);
            game = new ClassicGame();
            return provider;
        }

        // One frame as MBClassicContainer.Render runs it.
        bool Frame(ClassicGame game, MBCGameProvider provider, params MBClassicEvent[] events)
        {
            bool running;
            using (fixture.Game.GraphicsDevice.ChangeState())
            {
                running = game.Run(events.ToList());
            }
            ((MBCFontProvider)provider.Font).CleanUpSurfaces();
            return running;
        }

        void Press(ClassicGame game, MBCGameProvider provider, Keys key)
        {
            // KeyDown and KeyUp go in separate frames, each its own Run call, as the container
            // delivers them.
            Frame(game, provider, new MBClassicEvent(MBClassicEvent.EventType.KeyDown) { Key = (int)key });
            Frame(game, provider, new MBClassicEvent(MBClassicEvent.EventType.KeyUp) { Key = (int)key });
        }

        [Fact]
        public void NewGameIsSavedInSaveDbAndContinueReadsItBack()
        {
            var provider = Start(out var game);
            Press(game, provider, Keys.Space);
            Press(game, provider, Keys.Enter);
            Assert.Equal(Mode.Default, game.Mode);
            Assert.True(File.Exists(Path.Combine(MidBoss.Engine.GetMBClassicPath(), "save.db")));
            var start = (MidBossClassic.Engine.Player.Mobile.X, MidBossClassic.Engine.Player.Mobile.Y);
            // A Quit event makes Run return false. The provider is then disposed before a second
            // provider and game start over the same folder.
            Assert.False(Frame(game, provider, new MBClassicEvent(MBClassicEvent.EventType.Quit)));
            provider.Dispose();

            provider = Start(out game);
            Press(game, provider, Keys.Space);
            Press(game, provider, Keys.S);
            Press(game, provider, Keys.Enter);
            Assert.Equal(Mode.Default, game.Mode);
            // The continued game must put the player back where the new game left them, on floor
            // 1.
            Assert.Equal(start, (MidBossClassic.Engine.Player.Mobile.X, MidBossClassic.Engine.Player.Mobile.Y));
            Assert.Equal(1, MidBossClassic.Engine.Player.Floor);
            provider.Dispose();
        }

        [Fact]
        public void KeyEventsMoveThePlayer()
        {
            var provider = Start(out var game);
            Press(game, provider, Keys.Space);
            Press(game, provider, Keys.Enter);
            var mob = MidBossClassic.Engine.Player.Mobile;
            var (x, y) = (mob.X, mob.Y);
            // Tries right, left, down and up in that order and takes the first neighbour that is
            // walkable and has no mobile on it. For example, with a wall to the right and an empty
            // floor tile to the left, it picks A with dx -1. First throws if no neighbour
            // qualifies.
            var (key, dx, dy) = new[] { (Keys.D, 1, 0), (Keys.A, -1, 0), (Keys.S, 0, 1), (Keys.W, 0, -1) }
                .First(m => game.Level.GetTile(x + m.Item2, y + m.Item3).Walkable && game.Level.MobileAt(x + m.Item2, y + m.Item3) == null);
            Press(game, provider, key);
            Assert.Equal((x + dx, y + dy), (mob.X, mob.Y));
            provider.Dispose();
        }
    }
}
