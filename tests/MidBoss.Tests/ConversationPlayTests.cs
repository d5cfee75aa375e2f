namespace MidBoss.Tests
{
    using System.Reflection;
    using Galsavel.Framework.Xna.GUI.Widgets;
    using MidBoss.Convo;
    using MidBoss.GUI;
    using Xunit;

    /// <summary>
    /// Conversations on floor 1 (tutorial lines and scenes in Mid's window): one started as the last one fades out,
    /// and the places the scripts give the window.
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
    }
}
