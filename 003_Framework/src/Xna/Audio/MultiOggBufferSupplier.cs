/*
 * Mixes several Ogg Vorbis tracks of a LayeredMusic into a single stream of float sample buffers.
 * Each track gets its own VorbisReader; ReadBuffer reads one block from every reader, scales it by
 * that track's volume, sums and clamps the samples, and queues the result, seeking all readers
 * back to the loop point when the tracks end. GetBuffer hands out queued buffers under the same
 * lock, and the timing and format properties are reported from the first reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NVorbis;
using Galsavel.Framework.Threading;

namespace Galsavel.Framework.Xna.Audio
{
    public class MultiOggBufferSupplier : IBufferSupplier
    {
        private const int bufferSize = 8192;
        private const double secondsBuffered = 0.0;
        VorbisReader[] oggReader;
        private Lock bufferLock;
        private List<float[]> buffers;
        private float[] floatBuffer;
        private int maxBufferCount;
        private bool endRead;
        private volatile bool buffering;
        private LayeredMusic parent;

        private bool loops;
        private TimeSpan loopTime;

        public MultiOggBufferSupplier(LayeredMusic parent)
        {
            this.parent = parent;
            floatBuffer = new float[bufferSize];
            buffers = new List<float[]>();
            oggReader = new VorbisReader[parent.Tracks.Length];

            for (int i = 0; i < parent.Tracks.Length; i++)
            {
                oggReader[i] = new VorbisReader(parent.Tracks[i].Filename);
            }

            bufferLock = new Lock();

            // Divides the buffered time by the length of one buffer to get a queue limit; with
            // secondsBuffered at zero the quotient is zero and Math.Max keeps the limit at one
            // buffer.
            maxBufferCount = Math.Max(1, Calc.Ceiling(TimeSpan.FromSeconds(secondsBuffered).Divide(
                Microsoft.Xna.Framework.Audio.SoundEffect.GetSampleDuration(bufferSize * 2, oggReader[0].SampleRate,
                oggReader[0].Channels == 1 ? Microsoft.Xna.Framework.Audio.AudioChannels.Mono :
                Microsoft.Xna.Framework.Audio.AudioChannels.Stereo))));

            // These are snapshots taken at construction, while the loop check in ReadBuffer reads
            // the parent's current values.
            loops = parent.Loops;
            loopTime = parent.LoopTime;
        }

        public float[] GetBuffer()
        {
            using (bufferLock.Enter())
            {
                if (buffers.Count == 0)
                {
                    ReadBuffer();
                }

                // A second read covers the case where the first one only reached the end and
                // seeked back to the loop point without queuing samples.
                if (buffers.Count == 0 && !endRead)
                {
                    ReadBuffer();
                }

                if (buffers.Count == 0)
                {
                    // An empty array is returned when nothing could be read, the same shape as the
                    // end marker queued by ReadBuffer.
                    return new float[0];
                }

                var returned = buffers[0];
                buffers.RemoveAt(0);
                return returned;
            }
        }

        public void Reset()
        {
            for (int i = 0; i < oggReader.Length; i++)
            {
                // Seeks every reader back to the start and drops queued audio so no old samples
                // play after the reset.
                oggReader[i].DecodedTime = TimeSpan.Zero;
                buffers.Clear();
            }
        }

        public void ReadBuffer()
        {
            // Once the end has been reached without looping, no further reads are done.
            if (endRead)
                return;

            using (bufferLock.Enter())
            {
                if (buffers.Count < maxBufferCount)
                {
                    int count = 0;
                    // A fresh zeroed array per call serves as the mix accumulator that each track
                    // is added into.
                    float[] trackBuffer = new float[bufferSize];

                    for (int i = 0; i < oggReader.Length; i++)
                    {
                        // All readers decode into the shared floatBuffer in turn, so each track's
                        // samples must be added to trackBuffer before the next reader overwrites
                        // them.
                        count = oggReader[i].ReadSamples(floatBuffer, 0, floatBuffer.Length);
                        Console.WriteLine(i + ": " + count);
                        // The end is flagged once any reader has passed the parent's duration and
                        // returned no samples.
                        endRead = (endRead || (oggReader[i].DecodedTime >= parent.Duration && count == 0));
                        float vol = parent.Volume[i];

                        if (count > 0)
                        {
                            for (int j = 0; j < count; j++)
                            {
                                // Clamping after each track keeps the sum in [-1, 1]; samples of
                                // 0.8 and 0.5 at full volume give 1.3, which is stored as 1.0.
                                trackBuffer[j] = (Calc.Clamp(trackBuffer[j] + floatBuffer[j] * vol, -1.0f, 1.0f));
                            }
                        }
                    }

                    // count holds the last reader's sample count, so the queued slice length
                    // follows the last track.
                    if (count > 0)
                    {
                        buffers.Add(trackBuffer.Slice<float>(0, count));
                    }

                    if (endRead)
                    {
                        Console.WriteLine("Track ended");

                        // Looping needs a loop point before the end; all readers are seeked
                        // together so the layers stay aligned.
                        if (parent.Loops && parent.LoopTime < parent.Duration)
                        {
                            Console.WriteLine("Looping");

                            for (int i = 0; i < oggReader.Length; i++)
                            {
                                oggReader[i].DecodedTime = parent.LoopTime;
                                Console.WriteLine("Set ogg reader " + i + " to " + oggReader[i].DecodedTime);
                            }

                            endRead = false;
                        }
                        else
                        {
                            // A zero-length buffer is queued as the end marker for consumers.
                            buffers.Add(new float[0]);
                        }
                    }

                    // Buffering goes false as soon as audio is queued or the end has been reached.
                    if (buffers.Count > 0 || endRead)
                    {
                        buffering = false;
                    }
                }
            }
        }

        public bool Buffering
        {
            get
            {
                return buffering;
            }
        }

        public TimeSpan DecodedTime
        {
            get
            {
                // Only the first reader's position is reported; the setter seeks every reader so
                // all tracks stay in step.
                return oggReader[0].DecodedTime;
            }
            set
            {
                for (int i = 0; i < oggReader.Length; i++)
                {
                    oggReader[i].DecodedTime = value;
                }
            }
        }

        public TimeSpan TotalTime
        {
            get
            {
                // Total time, channel layout and sample rate are all taken from the first track
                // alone.
                return oggReader[0].TotalTime;
            }
        }

        public Microsoft.Xna.Framework.Audio.AudioChannels Channels
        {
            get
            {
                return oggReader[0].Channels == 1 ? Microsoft.Xna.Framework.Audio.AudioChannels.Mono : Microsoft.Xna.Framework.Audio.AudioChannels.Stereo;
            }
        }

        public int SampleRate
        {
            get
            {
                return oggReader[0].SampleRate;
            }
        }
    }
}
