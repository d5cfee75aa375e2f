/*
 * Loads the classic game's assets for IContentProvider and keeps what it loads so that Dispose can
 * release it. Images go through a ContentManagerEx rooted at root. Sounds and music are read
 * straight from files under the executable directory joined with that root. Sounds and music hold
 * the provider and read its volumes when played or updated, so UpdateMusicVolume must run after
 * the master or music volume changes for loaded music to follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Audio;
using MidBossClassic;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// The classic game's images (png), sounds (wav) and music (ogg), read from their files under root.
    /// </summary>
    public class MBCContent : IContentProvider, IDisposable
    {
        private MBCGameProvider provider;
        private ContentManagerEx content;
        private List<SoundEffect> sounds = new List<SoundEffect>();
        private List<MBCMusic> music = new List<MBCMusic>();

        public MBCContent(MBCGameProvider provider, IServiceProvider services, string root)
        {
            this.provider = provider;
            content = new ContentManagerEx(services, root);
        }

        private string FullPath(string path)
        {
            // Joins the executable directory, the content root and the asset path; as Path.Combine
            // does, a rooted later part replaces the earlier ones.
            return Path.Combine(PathHelper.GetExecutableDirectory(), content.RootDirectory, path);
        }

        public IImage LoadImage(string path)
        {
            return new MBCImage(content.FromFile<Texture2D>(path));
        }

        public ISound LoadSound(string path)
        {
            // Sound effects bypass the content manager, so they are listed here and disposed one
            // by one.
            var effect = SoundEffect.FromFile(FullPath(path));
            sounds.Add(effect);
            return new MBCSound(provider, effect);
        }

        public IMusic LoadMusic(string path)
        {
            var song = new MBCMusic(provider, FullPath(path));
            music.Add(song);
            return song;
        }

        public void UpdateMusicVolume()
        {
            foreach (var song in music)
                song.UpdateVolume();
        }

        public void Dispose()
        {
            foreach (var song in music)
                song.Dispose();
            music.Clear();
            foreach (var effect in sounds)
                effect.Dispose();
            sounds.Clear();
            // Unload releases the images loaded through the content manager.
            content.Unload();
        }
    }

    public class MBCSound : ISound
    {
        private MBCGameProvider provider;
        private SoundEffect effect;

        public MBCSound(MBCGameProvider provider, SoundEffect effect)
        {
            this.provider = provider;
            this.effect = effect;
        }

        public void Play()
        {
            // Volume is master times sound volume, read on every play; pitch and pan stay at 0.
            effect.Play((float)(provider.MasterVolume * provider.SoundVolume), 0f, 0f);
        }

        public double GetLength()
        {
            return effect.Duration.TotalSeconds;
        }
    }

    /// <summary>
    /// A piece of music streamed from its Ogg Vorbis file, played once; its volume is the master and music
    /// volumes times its two layers.
    /// </summary>
    public class MBCMusic : IMusic, IDisposable
    {
        private MBCGameProvider provider;
        private VorbisStream stream;
        private double[] layers = { 1.0, 1.0 };

        public MBCMusic(MBCGameProvider provider, string path)
        {
            this.provider = provider;
            stream = new VorbisStream(path);
            // Sets the stream volume right away, so the first Play already uses the current
            // settings.
            UpdateVolume();
        }

        public bool Stopped { get { return stream.Stopped; } }

        public void Play()
        {
            stream.Prepare();
            stream.Play();
        }

        public void Stop()
        {
            stream.Stop();
        }

        public void SetVolume(int layer, double volume)
        {
            // layer must be 0 or 1; its factor is multiplied with the other layer's. For example,
            // master 0.8, music 0.5 and layers 1 and 0.5 give a volume of 0.2.
            layers[layer] = volume;
            UpdateVolume();
        }

        public void UpdateVolume()
        {
            stream.Volume = (float)(provider.MasterVolume * provider.MusicVolume * layers[0] * layers[1]);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
