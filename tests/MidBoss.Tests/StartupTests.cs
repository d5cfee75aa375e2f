/*
 * Checks the game's start-up on the shared game of the Graphics collection: command line switches
 * set Engine's static flags, options saved by Options.Save come back when the options screen is
 * rebuilt from options.xml, and a corrupt or missing file falls back to defaults. It also checks
 * that a crash in a separate game process leaves a crash.log and keeps a window open. xUnit makes
 * a new instance for each test, so the constructor's deletion means every test starts without
 * options files. Dispose deletes them again and rebuilds the screen, so the static Options.Menu is
 * read once more without a file for whatever test runs next.
 */
namespace MidBoss.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Galsavel.Framework;
    using Galsavel.Framework.Xna.Input;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.GUI;
    using Xunit;

    /// <summary>
    /// What the game's start rests on: its command line switches and options.xml, and its crash window.
    /// </summary>
    [Collection("Graphics")]
    public class StartupTests : IDisposable
    {
        readonly GraphicsFixture fixture;
        readonly string optionsPath;

        public StartupTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
            // options.xml lives under the fixture's user folder, and the unreadable-file test
            // writes and deletes it by this path.
            optionsPath = Path.Combine(fixture.UserPath, "options.xml");
            DeleteOptionsFiles();
        }

        public void Dispose()
        {
            DeleteOptionsFiles();
            Rebuild();
        }

        /// <summary>options.xml and the copies that safe saving leaves beside it (options_old.xml).</summary>
        void DeleteOptionsFiles()
        {
            foreach (string file in Directory.GetFiles(fixture.UserPath, "options*.xml"))
            {
                File.Delete(file);
            }
        }

        /// <summary>The options screen made anew over options.xml, as the Manager makes it at start.</summary>
        void Rebuild()
        {
            var game = fixture.Game;
            // The screen is built at a 1280x720 size with a callback that does nothing; what it
            // reads from options.xml lands in the static Options.Menu and Engine fields that the
            // tests assert on.
            Options.CreateMenu(game.GUI, game.Content, game, source => { }, new Microsoft.Xna.Framework.Point(1280, 720), null);
        }

        static object Value(string key)
        {
            // Single throws when the key is missing or appears twice, so a renamed option fails
            // the test here instead of yielding a default.
            return Options.Menu.Options.Single(o => o.Key == key).Value;
        }

        [Fact]
        public void CommandLineSwitchesReachEngine()
        {
            try
            {
                // The mixed casing (-Debug, -NOUPDATE, -nomusic) checks that switches match
                // whatever their case; some switches clear a flag rather than set it, as -NOUPDATE
                // clears CheckVersion and -nothreadsave clears SaveParallel.
                Program.ReadArguments(new[] { "-Debug", "-NOUPDATE", "-nomusic", "-allowcheats", "-debugloot", "-nothreadsave",
                    "-debugstatics", "-timecontrols", "-nosave", "-nostats", "-novsync", "-lowlatency" });
                Assert.True(Engine.Debug);
                Assert.False(Engine.CheckVersion);
                Assert.False(Engine.MusicEnabled);
                Assert.True(Engine.AllowCheatsGlobal);
                Assert.True(Engine.DebugLoot);
                Assert.False(Engine.SaveParallel);
                Assert.True(Engine.DebugStatics);
                Assert.True(Engine.TimeControlsEnabled);
                Assert.True(Engine.NoSave);
                Assert.True(Engine.NoStats);
                Assert.True(Engine.NoVsync);
                Assert.True(Engine.LowLatencyGC);
            }
            finally
            {
                // Engine's flags are static and last for the whole test process, so the finally
                // block resets them whether or not an assertion failed; AllowCheatsGlobal is
                // nullable and goes back to null.
                Engine.Debug = Engine.DebugLoot = Engine.DebugStatics = Engine.TimeControlsEnabled = false;
                Engine.NoSave = Engine.NoStats = Engine.NoVsync = Engine.LowLatencyGC = false;
                Engine.MusicEnabled = Engine.SaveParallel = true;
                Engine.AllowCheatsGlobal = null;
            }
        }

        [Fact]
        public void OptionsRoundTripThroughOptionsXml()
        {
            Rebuild();
            // A visible option, a hidden option and key slot 0 of Up are changed before Save
            // writes them to options.xml.
            Options.Menu.SetOption("Hitstop", false);
            Options.Menu.SetOption("Player name", "Mid");
            Options.Menu.ChangeKeybind(InputTypes.Up, 0, new ButtonOrKey(Keys.I));
            Options.Save();

            // Hitstop is set back to true in Engine after saving, so a false after the rebuild can
            // only have come from the file.
            Engine.Hitstop = true;
            Rebuild();

            Assert.False((bool)Value("Hitstop"));
            Assert.False(Engine.Hitstop);
            Assert.Equal("Mid", Options.Menu.HiddenOptions["Player name"].Value);
            Assert.Equal(new ButtonOrKey(Keys.I), Options.GetBindings(InputTypes.Up)[0]);
            // The file existed, so this does not count as a first run.
            Assert.False(Engine.NoOptionsFileFound);
        }

        [Fact]
        public void UnreadableOptionsFileKeepsTheDefaultsAndMissingOneIsAFirstRun()
        {
            // The XML is cut off inside an attribute, so reading it fails.
            File.WriteAllText(optionsPath, "<Configuration><Options><Option name=");
            // This is set opposite to the default, so a true after the rebuild shows that the
            // defaults were applied.
            Engine.Hitstop = false;
            Rebuild();

            Assert.True((bool)Value("Hitstop"));
            Assert.True(Engine.Hitstop);
            Assert.Equal(new ButtonOrKey(Keys.W), Options.GetBindings(InputTypes.Up)[0]);
            // A file that exists but can't be read still leaves the first-run flag clear; only the
            // missing file below sets it.
            Assert.False(Engine.NoOptionsFileFound);

            File.Delete(optionsPath);
            Rebuild();
            Assert.True(Engine.NoOptionsFileFound);
            // On a first run, the hidden "Current version" option holds the running engine's
            // version in invariant form.
            Assert.Equal(Engine.Version.ToStringInvariant(), Options.Menu.HiddenOptions["Current version"].Value);
        }

        [Fact]
        public void CrashOpensTheCrashWindow()
        {
            // The game started outside its folder finds no fonts and crashes in Initialize; Program.Main writes
            // crash.log and opens the crash window, a second game in the process, which stays until Esc.
            string dir = Path.Combine(fixture.UserPath, "crash");
            Directory.CreateDirectory(dir);
            // The game runs as its own dotnet process from an empty folder, so its crash stays out
            // of the test process.
            var info = new ProcessStartInfo("dotnet") { WorkingDirectory = dir };
            // -userpath sends the user files, crash.log among them, into the same folder that the
            // loop below watches.
            foreach (string arg in new[] { typeof(Program).Assembly.Location, "-userpath", dir, "-noupdate", "-nomusic" })
            {
                info.ArgumentList.Add(arg);
            }
            using (var process = Process.Start(info))
            {
                try
                {
                    // Polls every 100 ms for at most 600 rounds, about a minute, for the log.
                    for (int i = 0; i < 600 && !File.Exists(Path.Combine(dir, "crash.log")); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.True(File.Exists(Path.Combine(dir, "crash.log")));
                    // WaitForExit returning false after 10 seconds means the process is still
                    // alive, held open by the crash window.
                    Assert.False(process.WaitForExit(10000));
                }
                finally
                {
                    // The process is killed in finally so the window never outlives the test,
                    // whether or not the asserts passed.
                    process.Kill();
                }
            }
        }
    }
}
