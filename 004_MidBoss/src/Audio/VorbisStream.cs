/*
 * Streams an Ogg Vorbis file through native vorbisfile calls into a MonoGame
 * DynamicSoundEffectInstance, decoding PCM only when the instance asks for more. Prepare builds a
 * fresh instance and queues three buffers ahead, and each later BufferNeeded event decodes into
 * one pinned static buffer that every VorbisStream shares. Stop tears the instance down and
 * rewinds the file, while Dispose and the finalizer release the native file handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Audio;

namespace MidBoss.Audio
{
    public class VorbisStream : IDisposable
    {
        // Fields
        private DynamicSoundEffectInstance stream;
        private IntPtr vorbisFile;
        private int sampleRate;
        private int channels;
        private float volume;
        private string path;

        // Properties
        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                if (stream != null)
                    stream.Volume = value;
            }
        }

        public bool IsLooped;
        public TimeSpan LoopPoint;

        public bool Stopped
        {
            get { return (stream == null || stream.State == SoundState.Stopped); }
        }

        const int MAX_SAMPLES = 192000;
        static byte[] vorbisBuffer = new byte[MAX_SAMPLES];
        /// <summary>
        /// The array is pinned so native ov_read can write straight into it through bufferPtr
        /// without the GC moving it.
        /// </summary>
        static GCHandle bufferHandle = GCHandle.Alloc(vorbisBuffer, GCHandleType.Pinned);
        static IntPtr bufferPtr = bufferHandle.AddrOfPinnedObject();

        public VorbisStream(string path)
        {
            this.path = path;
            this.IsLooped = false;
            this.LoopPoint = TimeSpan.Zero;
            Vorbisfile.ov_fopen(path, out vorbisFile);
            Vorbisfile.vorbis_info info = Vorbisfile.ov_info(vorbisFile, 0);
            // The native rate field is pointer-sized, so only its low 32 bits are kept as the int
            // sample rate.
            sampleRate = (int)((ulong)info.rate.ToInt64() & 0xFFFFffff);
            channels = info.channels;
        }

        ~VorbisStream()
        {
            // Frees the native file only if Dispose has not already cleared the handle.
            if (vorbisFile != IntPtr.Zero)
                Vorbisfile.ov_clear(ref vorbisFile);
        }

        public void Prepare()
        {
            // Disposes any earlier instance and rewinds to the start, so each Prepare plays from
            // the beginning.
            this.Stop();

            stream = new DynamicSoundEffectInstance(sampleRate, (AudioChannels)channels);
            stream.Volume = volume;
            stream.BufferNeeded += SubmitBuffer;
            // Three buffers are queued so playback has data before the first BufferNeeded event
            // fires.
            SubmitBuffer(stream, EventArgs.Empty);
            SubmitBuffer(stream, EventArgs.Empty);
            SubmitBuffer(stream, EventArgs.Empty);
        }

        public void Play()
        {
            if (stream == null)
            {
                Log.WriteLine("OggStream playing without preparation!");
                this.Prepare();
            }

            stream.Play();
        }

        public void Stop()
        {
            if (stream != null)
            {
                stream.BufferNeeded -= SubmitBuffer;
                stream.Stop(true);
                stream.Dispose();
                stream = null;

                Vorbisfile.ov_time_seek(vorbisFile, 0);
            }
        }

        void SubmitBuffer(object sender, EventArgs e)
        {
            int secindex;
            int bytes = 0;
            int totalBytes = 0;

            do
            {
                const int BUFFER_SIZE = 4096;
                // The 0, 2, 1 arguments ask for little-endian, 16-bit, signed samples; each read
                // appends up to 4096 bytes at totalBytes, and with full reads the loop stops after
                // 45 reads at 184320 bytes, past the 183808 limit.
                bytes = Vorbisfile.ov_read(vorbisFile, bufferPtr + totalBytes, BUFFER_SIZE, 0, 2, 1, out secindex).ToInt32();
                totalBytes += bytes;
            }
            while (bytes > 0 && totalBytes < (MAX_SAMPLES - 8192));

            if (totalBytes == 0)
            {
                if (!this.IsLooped)
                {
                    // Stopped, not disposed: MonoGame reads the instance again after its handlers (Prepare and Stop dispose it).
                    stream.Stop();
                    return;
                }
                else
                {
                    // Seeks to LoopPoint and refills the same request, so the loop joins without a
                    // gap.
                    Vorbisfile.ov_time_seek(vorbisFile, this.LoopPoint.TotalSeconds);
                    SubmitBuffer(sender, e);
                    return;
                }
            }

            stream.SubmitBuffer(vorbisBuffer, 0, totalBytes);
        }

        public void Dispose()
        {
            this.Stop();
            if (vorbisFile != IntPtr.Zero)
                Vorbisfile.ov_clear(ref vorbisFile);
            // The native handle is already cleared, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
    }
}
