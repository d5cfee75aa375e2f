/*
 * An interface for audio sample sources: reading and fetching float buffers, resetting, and
 * reporting sample rate, channels, total and decoded time.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.Audio
{
    public interface IBufferSupplier
    {
        void ReadBuffer();
        void Reset();
        float[] GetBuffer();
        int SampleRate { get; }
        AudioChannels Channels { get; }
        TimeSpan TotalTime { get; }
        TimeSpan DecodedTime { get; set; }
        bool Buffering { get; }
    }
}
