namespace MidBoss.Tests
{
    using System;
    using System.IO;
    using MidBoss.Steam;
    using Xunit;

    // Tests that need a graphics device share one game, run alone (they set the game's statics):
    // MonoGame shuts its audio for good when a game is disposed, so there is one game for the whole run.
    // Run under a display with no sound card: ALSOFT_DRIVERS=null xvfb-run -a dotnet test MidBoss.sln
    [CollectionDefinition("Graphics", DisableParallelization = true)]
    public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
    {
    }

    /// <summary>
    /// The game's own Manager, started as Program.Main starts it (Steam stand-in, no update check, user
    /// files in a temporary folder) and run for one frame: its device, content, GUI, options, particle
    /// system and death card renderer are set up, and the title screen is the current mode.
    /// </summary>
    public class GraphicsFixture : IDisposable
    {
        public readonly string UserPath = Path.Combine(Path.GetTempPath(), "MidBoss.Tests." + Guid.NewGuid().ToString("N"));
        public readonly Manager Game;

        public GraphicsFixture()
        {
            Directory.CreateDirectory(UserPath);
            Engine.UserFileOverridePath = UserPath;
            Engine.CheckVersion = false;
            var steam = new SteamDummy();
            MidBossSteam.AddStatsAndAchievements(steam);
            steam.Initialize();
            Engine.Steam = steam;
            Game = new Manager();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
            Engine.UserFileOverridePath = null;
            Directory.Delete(UserPath, true);
        }
    }
}
