using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using MidBossClassic;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// Hosts MidBoss Classic inside MidBoss: its content comes from Content/MBClassic, its options and
    /// save (midboss.ini, save.db) live in the user's classic folder, and it draws into MBCDisplay's screen.
    /// </summary>
    public class MBCGameProvider : IGameProvider, IDisposable
    {
        private Stopwatch clock = Stopwatch.StartNew();
        private MBCContent content;
        private MBCInput input;
        private MBCFontProvider font;
        private MBCDatabase database;
        private MBCDisplay display;
        private MBCFileSystem fileSystem;

        /// <param name="services">The game's services, with its graphics device service.</param>
        /// <param name="graphicsDevice">The device the classic game draws with.</param>
        /// <param name="font">The texture font the classic game's text is drawn with.</param>
        public MBCGameProvider(IServiceProvider services, GraphicsDevice graphicsDevice, Galsavel.Framework.Xna.Fonts.Font font)
        {
            string userPath = MidBoss.Engine.GetMBClassicPath();

            MasterVolume = 1.0;
            SoundVolume = 1.0;
            MusicVolume = 1.0;
            content = new MBCContent(this, services, Path.Combine("Content", "MBClassic"));
            input = new MBCInput();
            this.font = new MBCFontProvider(graphicsDevice, font);
            database = new MBCDatabase(userPath);
            display = new MBCDisplay(graphicsDevice);
            fileSystem = new MBCFileSystem(userPath);
        }

        public IContentProvider Content { get { return content; } }
        public IInputProvider Input { get { return input; } }
        public IFontProvider Font { get { return font; } }
        public IDBProvider Database { get { return database; } }
        public IDisplay Display { get { return display; } }
        public IFileSystemProvider FileSystem { get { return fileSystem; } }

        public double MasterVolume { get; private set; }
        public double SoundVolume { get; private set; }
        public double MusicVolume { get; private set; }

        public long GetTicks()
        {
            return clock.ElapsedMilliseconds;
        }

        public void SetMasterVolume(double volume)
        {
            MasterVolume = volume;
            content.UpdateMusicVolume();
        }

        public void SetSoundVolume(double volume)
        {
            SoundVolume = volume;
        }

        public void SetMusicVolume(double volume)
        {
            MusicVolume = volume;
            content.UpdateMusicVolume();
        }

        /// <summary>
        /// Stops the music and frees the textures, sounds and surfaces; closes the save.
        /// </summary>
        public void Dispose()
        {
            content.Dispose();
            font.CleanUpSurfaces();
            display.Dispose();
            database.Close();
        }
    }
}
