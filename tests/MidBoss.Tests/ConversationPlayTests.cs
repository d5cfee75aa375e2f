namespace MidBoss.Tests
{
    using System;
    using System.Reflection;
    using Galsavel.Framework.Xna.GUI.Widgets;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.Convo;
    using MidBoss.Environments;
    using MidBoss.GUI;
    using MidBoss.Input;
    using MidBoss.PC;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// Conversations on floor 1 (tutorial lines and scenes in Mid's window): one started as the last one fades out,
    /// and the places the scripts give the window; the player's turn after a move that is blocked.
    /// </summary>
    public partial class PlayTests
    {
        static ConvoWindow ConvoWindow()
        {
            return (ConvoWindow)typeof(Conversation).GetField("window", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void ConversationStartedAsTheLastOneFadesOut_ShowsItsText()
        {
            NewGame();
            var window = ConvoWindow();
            var text = (Label)Get(window, "text");
            Conversation.Start(new[] { "Mid|Hey Boss!" }, null);
            fixture.Game.RunOneFrame();

            // The last line read, its window fades out; the next tutorial line starts at the next step.
            Conversation.Next();
            Conversation.Start(new[] { "Mid|Now it's time to kill that rat!" }, null);
            for (int i = 0; i < 20; i++)
                fixture.Game.RunOneFrame();

            Assert.True(Conversation.IsActive);
            Assert.Equal("Now it's time to kill that rat!", text.Text);
            Assert.True(window.Visible && window.Opacity > 0 && text.Opacity > 0);
        }

        [Fact]
        public void ScenePositions_KeepTheWindowWhereTheScriptPutsIt_UntilResetOrDefault()
        {
            NewGame();
            var window = ConvoWindow();
            int width = window.GuiManager.ScreenWidth, height = window.GuiManager.ScreenHeight;
            Conversation.Start(new[] { "Mid|Hey Boss!", "pos: 0.5, 1.0 - 100|Down here.", "Still down here.",
                "pos: default|Your abilities are at the top of the screen here.", "pos: reset|Hey Boss!" }, null);
            fixture.Game.RunOneFrame();
            var beside = window.Position;

            Conversation.Next();
            fixture.Game.RunOneFrame();
            Assert.True(window.Y > height / 2 && window.Bottom <= height - 100 + window.Height);
            Assert.InRange(window.X + window.Width / 2 - width / 2, -1, 1);
            var down = window.Position;

            Conversation.Next();
            fixture.Game.RunOneFrame();
            Assert.Equal(down, window.Position);

            // The window's own place: centred, near the top, pointing at no one.
            Conversation.Next();
            fixture.Game.RunOneFrame();
            Assert.Equal((int)(height * 0.15), window.Y);
            Assert.Null(window.Target);

            Conversation.Next();
            fixture.Game.RunOneFrame();
            Assert.Equal(beside, window.Position);
        }

        [Fact]
        public void NoclipMoveOffTheFloor_IsBlocked_AndTheTurnComesBack()
        {
            var game = NewGame();
            var player = (Player)Get(game, "player");
            var level = (Level)Get(game, "level");
            var mover = (PlayerMover)Get(game, "mover");

            // Clipping toggled off by the cheat, the imp on the floor's last column steps on (DownRight is x + 1).
            player.Mobile.Clips = false;
            var edge = new Point(level.TileWidth - 1, 1);
            player.Mobile.SetPosition(edge);
            mover.Keys[Direction.DownRight] = KeyState.Down;
            fixture.Game.RunOneFrame();
            mover.Keys[Direction.DownRight] = KeyState.Up;
            FramesUntil(() => !player.Mobile.MoveStarted);
            Assert.Equal(edge, player.Mobile.Position);

            int turns = player.Stats.TurnCount;
            var keyboard = game.InputHandler.Keyboard;
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState(Keys.Space));
            keyboard.HandleEvents(TimeSpan.Zero, (int)game.Cursor, true, new KeyboardState());
            FramesUntil(() => player.Stats.TurnCount > turns && game.TurnHandler.PlayerInput);
        }
    }
}
