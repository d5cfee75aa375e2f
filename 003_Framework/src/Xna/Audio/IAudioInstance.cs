using Microsoft.Xna.Framework.Audio;

namespace Galsavel.Framework.Xna.Audio
{
    /// <summary>
    /// A playing sound that a <see cref="SoundManager"/> can start, stop and set the volume of.
    /// </summary>
    public interface IAudioInstance
    {
        SoundState State { get; }
        float Volume { get; set; }
        float Pitch { get; set; }
        bool IsLooped { get; set; }
        void Play();
        void Resume();
        void Stop();
    }
}
