namespace MidBoss.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using MidBoss.Attributes;
    using MidBoss.Convo;
    using MidBoss.Entities;
    using MidBoss.Entities.Abilities;
    using MidBoss.GameModes;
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

        /// <summary>A new game with these settings, made as the title screen makes it and switched to (no frame run yet).</summary>
        public MainGame StartGame(GameSettings settings)
        {
            // The ability registry reflects over the entry assembly (the test host here): fill it from the game's.
            foreach (var t in typeof(Ability).Assembly.GetTypes().Where(t => typeof(Ability).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetConstructor(new[] { typeof(IMobile) }) != null))
            {
                var att = t.GetCustomAttribute<AbilityAttribute>();
                Ability.Abilities[string.IsNullOrEmpty(att?.Name) ? t.Name : att.Name] = t;
            }
            // An action of an earlier test's game may still be running in the shared game: the new one starts without it.
            MidBoss.Combat.ActiveActions.Clear();
            Engine.Settings = settings;
            var game = new MainGame(Game, null, null, null, null, null, false, 0);
            Game.SwitchMode(game);
            return game;
        }

        /// <summary>A new game as StartGame makes it, run until its intro conversation has started and been skipped.</summary>
        public MainGame StartGameIntroSkipped(GameSettings settings)
        {
            var game = StartGame(settings);
            Game.RunOneFrame();
            Game.RunOneFrame();
            for (int i = 0; i < 100 && Conversation.IsActive; i++)
            {
                Conversation.Cancel();
                Game.RunOneFrame();
            }
            return game;
        }

        public void Dispose()
        {
            Game.Dispose();
            Engine.UserFileOverridePath = null;
            Directory.Delete(UserPath, true);
        }
    }

    /// <summary>The game's private members that the tests read or call.</summary>
    static class NonPublic
    {
        public static object Get(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(o);
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (p != null)
                    return p.GetValue(o);
            }
            throw new MissingMemberException(name);
        }

        public static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(o, null);
        }
    }
}
