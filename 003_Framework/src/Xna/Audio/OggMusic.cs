/*
 * Streams an Ogg Vorbis file through an XNA dynamic sound instance by decoding it ahead of time
 * into a queue of float sample blocks. ReadBuffer decodes one block per call under the lock, and
 * clears buffering once the queue reaches its limit or the file is fully decoded. Update does
 * nothing until buffering is cleared and started is set. It then tops up the sound's pending
 * buffers from the queue, decoding on demand when the queue is empty. An empty block marks the end
 * of the stream.
 */
using NVorbis;
using System;
using System.Collections.Generic;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Threading;
using Microsoft.Xna.Framework.Audio;

namespace Galsavel.Framework.Xna.Audio
{
    class OggMusic
    {
        /// <summary>
        /// Samples per decode, counting every channel, not frames.
        /// </summary>
        const int bufferSize = 65536;
        
        string file;
        internal VorbisReader reader;
        internal DynamicSoundEffectInstance sound;
        float[] floatBuffer;
        internal bool ended;
        volatile bool endRead;
        /// <summary>
        /// Limit shared by the decoded queue and the sound's pending buffers.
        /// </summary>
        int maxBufferCount;
        List<float[]> buffers;
        Lock bufferLock = new Lock();
        internal volatile bool buffering;
        internal bool started;

        public OggMusic(string file, int secondsBuffered = 20)
        {
            floatBuffer = new float[bufferSize];
            buffers = new List<float[]>();
            buffering = true;
            this.file = file;
            reader = new VorbisReader(file);
            sound = new DynamicSoundEffectInstance(reader.SampleRate,
                reader.Channels == 1 ? AudioChannels.Mono : AudioChannels.Stereo);
            // GetSampleDuration takes a byte size of 16-bit PCM, so the length is doubled; for
            // 44100 Hz stereo a block lasts about 0.74 s, giving ceiling(20 / 0.74) = 27.
            maxBufferCount = Calc.Ceiling(TimeSpanExtensions.Divide(TimeSpan.FromSeconds(secondsBuffered),
                sound.GetSampleDuration(floatBuffer.Length * 2)));
        }
        
        public void Update()
        {
            if (buffering)
                return;
            
            if (!started)
                return;

            while (sound.PendingBufferCount < maxBufferCount && !ended)
                SubmitBuffer();

            sound.Play();
        }

        /// <summary>
        /// Disposes the sound and the reader, so the instance can't be played again.
        /// </summary>
        public void Stop()
        {
            sound.Stop();
            sound.Dispose();
            reader.Dispose();
        }

        void SubmitBuffer()
        {
            float[] buffer = null;

            using (bufferLock.Enter())
            {
                if (buffers.Count == 0)
                    ReadBuffer();
                if (buffers.Count > 0)
                {
                    buffer = buffers[0];
                    buffers.RemoveAt(0);
                }
            }
            if (buffer != null)
            {
                // A zero-length block is the end marker added by ReadBuffer, so it is never
                // submitted.
                if (buffer.Length > 0)
                    sound.SubmitFloatBufferEXT(buffer);
                else
                    ended = true;
            }
        }

        public void ReadBuffer()
        {
            if (endRead)
                return;

            using (bufferLock.Enter())
            {
                if (buffers.Count < maxBufferCount)
                {
                    int count = reader.ReadSamples(floatBuffer, 0, floatBuffer.Length);
                    // Requires both a finished decode time and no samples, so a short final read
                    // still counts as data.
                    endRead = reader.DecodedTime >= reader.TotalTime && count == 0;
                    if (count > 0)
                        buffers.Add(ArrayExtensions.Slice<float>(floatBuffer, 0, count));
                    else if (endRead)
                        buffers.Add(new float[0]);
                    else
                    {
                        Dev.WriteLine(LogType.Warning, "VorbisReader count was 0 while not at end of file, recreating reader.");
                        // The new reader resumes from the same sample position, so no audio is
                        // skipped or repeated.
                        long pos = reader.DecodedPosition;
                        reader.Dispose();
                        reader = new NVorbis.VorbisReader(file);
                        reader.DecodedPosition = pos;
                    }

                    if (buffers.Count == maxBufferCount || endRead)
                        buffering = false;
                }
            }           
        }

        /// <summary>
        /// Scales each float by Int16.MaxValue and clamps, so 1.5 gives 49150, stored as 32767, two
        /// bytes per sample.
        /// </summary>
        byte[] CastBuffer(float[] inBuffer, int length)
        {
            // copy data to byte array
            byte[] outBuffer = new byte[length * 2];
            for (int i = 0; i < length; i++)
            {
                // convert to bytes
                int tmp = (int)(Int16.MaxValue * inBuffer[i]);
                if (tmp > Int16.MaxValue)
                    tmp = Int16.MaxValue;
                else if (tmp < Int16.MinValue)
                    tmp = Int16.MinValue;
                BinConverter.WriteBytes(outBuffer, i * 2, tmp, Endian.System);
            }
            return outBuffer;
        }
    }
}
