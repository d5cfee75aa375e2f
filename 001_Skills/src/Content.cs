/*
 * Caches images and sounds by name, loading each on first request from "images/<name>.png" or
 * "sounds/<name>.wav" through the content provider, while music is loaded at once into its own
 * table. Init preloads every listed asset. InitProvider must run first, and each call empties all
 * three caches so that assets come again from the new provider.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MidBossClassic
{
    /// <summary>
    /// The game's images, sounds and music by name, loaded through the content provider.
    /// </summary>
    public static class Content
    {
        private static IContentProvider provider;

        private static readonly string[] imageNames =
        {
            "balrog", "bat", "bigcursor", "bones", "bottompane", "checkoff", "checkon", "cursor", "etherbat",
            "fear", "gameover", "ghost", "hellrat", "hungryghost", "imp", "liche", "mainmenu", "megataur",
            "minotaur", "mortipede", "pane", "poison", "rat", "reticule", "rotworm", "skeleton", "sorceror",
            "spotlight", "tilebackground", "floor", "walls", "stairsup", "stairsdown"
        };
        private static readonly string[] soundNames =
        {
            "bump", "charge", "envenom", "fireball", "magic", "nope", "possess", "swing", "uiping"
        };
        private static readonly string[] musicNames = { "dungeon1", "dungeon2", "dungeon3" };

        private static Dictionary<string, IImage> images = new Dictionary<string, IImage>();
        private static Dictionary<string, ISound> sounds = new Dictionary<string, ISound>();
        private static Dictionary<string, IMusic> music = new Dictionary<string, IMusic>();

        public static void InitProvider(IContentProvider provider)
        {
            Content.provider = provider;
            images.Clear();
            sounds.Clear();
            music.Clear();
        }

        /// <summary>
        /// Every load goes through this property, so using content before InitProvider fails here
        /// with a clear message instead of a null reference.
        /// </summary>
        private static IContentProvider Provider
        {
            get
            {
                if (provider == null)
                    throw new InvalidOperationException("Before loading content, pass a content provider to Content.InitProvider");
                return provider;
            }
        }

        /// <summary>
        /// Load all the images, sounds and dungeon music.
        /// </summary>
        public static void Init()
        {
            foreach (var name in imageNames)
                GetImage(name);
            foreach (var name in soundNames)
                GetSound(name);
            // Each track loads from "music/<name>.ogg" and is stored as "<name>", e.g.
            // "music/dungeon1.ogg" as "dungeon1".
            foreach (var name in musicNames)
                LoadMusic(name + ".ogg", "music");
        }

        public static IImage GetImage(string name)
        {
            IImage image;
            if (!images.TryGetValue(name, out image))
            {
                image = Provider.LoadImage("images/" + name + ".png");
                images[name] = image;
            }
            return image;
        }

        /// <summary>
        /// A sound by name; null for no name.
        /// </summary>
        public static ISound GetSound(string name)
        {
            // A null name returns before the lookup, since a Dictionary lookup with a null key
            // throws.
            if (name == null)
                return null;
            ISound sound;
            if (!sounds.TryGetValue(name, out sound))
            {
                sound = Provider.LoadSound("sounds/" + name + ".wav");
                sounds[name] = sound;
            }
            return sound;
        }

        /// <summary>
        /// Load folder/file as the music named as the file without its extension.
        /// </summary>
        public static void LoadMusic(string file, string folder)
        {
            // Unlike images and sounds, this always loads and replaces any music already held
            // under that name.
            music[Path.GetFileNameWithoutExtension(file)] = Provider.LoadMusic(folder + "/" + file);
        }

        public static IMusic GetMusic(string name)
        {
            // Only music loaded through LoadMusic is present; the indexer throws
            // KeyNotFoundException for any other name.
            return music[name];
        }
    }
}
