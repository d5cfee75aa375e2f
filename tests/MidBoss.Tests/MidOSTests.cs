namespace MidBoss.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.Convo;
    using MidBoss.GameModes;
    using MidBoss.GUI;
    using MidBoss.Items;
    using Xunit;

    /// <summary>
    /// The floppy disk: used, it opens Mid-OS in MBClassicContainer, whose prompt runs MidBoss Classic and shuts down.
    /// The GUI runs as the game runs it, a quarter of a second a frame; keys are held in MonoGame's own keyboard state,
    /// which Mid-OS and the container read, and typed text reaches Mid-OS as the GUI hands it on.
    /// </summary>
    [Collection("Graphics")]
    public class MidOSTests
    {
        static readonly List<Keys> heldKeys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        readonly GraphicsFixture fixture;
        TimeSpan time = TimeSpan.FromHours(1);

        public MidOSTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                time += TimeSpan.FromSeconds(0.25);
                fixture.Game.GUI.Update(time);
                fixture.Game.GUI.Render();
            }
        }

        void Press(Keys key)
        {
            heldKeys.Add(key);
            Frames(1);
            heldKeys.Remove(key);
            Frames(4);
        }

        void Command(MidOS os, string text)
        {
            os.ReceiveInput(text);
            Press(Keys.Enter);
            Frames(8);
        }

        [Fact]
        public void FloppyDiskBootsMidOSWhosePromptRunsMidBossClassicAndShutsDown()
        {
            fixture.Game.SwitchMode(new Titlescreen(fixture.Game));
            fixture.Game.RunOneFrame();
            var gui = fixture.Game.GUI;
            // The item graphics, loaded as a game (or the title's grave goods) loads them
            MainGame.InitializeGraphics(fixture.Game.GraphicsDevice, fixture.Game.Content);
            Notifications.Disabled = true;
            try
            {
                // First use: Mid's tutorial, then the container, and Mid talks over it.
                new FloppyDisk().OnUse(null, null);
                while (!gui.Widgets.OfType<MBClassicContainer>().Any())
                {
                    Conversation.Next();
                }
                var container = gui.Widgets.OfType<MBClassicContainer>().Single();
                var os = container.Children.OfType<MidOS>().Single();
                Assert.True(Conversation.IsActive);
                Assert.True(Engine.KeyboardInputPaused);
                Assert.True(gui.Widgets.IndexOf(gui.Widgets.OfType<ConvoWindow>().Single()) > gui.Widgets.IndexOf(container));
                while (Conversation.IsActive)
                {
                    Conversation.Next();
                }

                // Boot, then the shortcut menu's third entry, the command prompt.
                Frames(30);
                Press(Keys.Down);
                Press(Keys.Down);
                Press(Keys.Enter);
                Frames(8);

                Command(os, "mbclassc -godmode");
                Assert.False(os.Visible);
                Assert.True(MidBossClassic.Game.GodMode);
                // The classic's title, its menu, and Escape there quits it: back at the prompt.
                Press(Keys.Space);
                Press(Keys.Escape);
                Frames(2);
                Assert.True(os.Visible);

                Command(os, "shutdown");
                Assert.True(os.Stopped);
                Frames(8);
                Assert.DoesNotContain(container, gui.Widgets);
                Assert.False(Engine.KeyboardInputPaused);
            }
            finally
            {
                // A title screen of its own again, its widgets on the game's clock
                fixture.Game.SwitchMode(new Titlescreen(fixture.Game));
                fixture.Game.RunOneFrame();
                Notifications.Disabled = false;
                MidBossClassic.Game.GodMode = false;
                Engine.KeyboardInputPaused = false;
            }
        }
    }
}
