/*
 * Adapts an XNA SoundEffectInstance to the IAudioInstance interface that SFXInstance and
 * SoundManager work with, passing playback, volume, pitch and looping straight through. It reports
 * a disposed instance as stopped, which lets managers drop it. Equality follows the wrapped
 * instance, so two wrappers around the same SoundEffectInstance count as equal.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace Galsavel.Framework.Xna.Audio
{
    public class SoundEffectInstanceWrapper : IAudioInstance, IEquatable<SoundEffectInstanceWrapper>
    {
        private SoundEffectInstance instance;

        public SoundEffectInstanceWrapper(SoundEffectInstance instance, TimeSpan duration)
        {
            this.instance = instance;
        }

        public SoundState State
        {
            get
            {
                // Reporting Stopped for a disposed instance makes SoundManager.Update remove it
                // from its list.
                if (this.instance.IsDisposed)
                {
                    return SoundState.Stopped;
                }
                return this.instance.State;
            }
        }

        public float Volume
        {
            get { return this.instance.Volume; }
            set { this.instance.Volume = value; }
        }

        public void Play()
        {
            this.instance.Play();
        }

        public void Pause()
        {
            this.instance.Pause();
        }

        public void Resume()
        {
            this.instance.Resume();
        }

        public void Stop()
        {
            this.instance.Stop();
        }

        public bool IsLooped
        {
            get { return this.instance.IsLooped; }
            set { this.instance.IsLooped = value; }
        }

        public float Pitch
        {
            get { return this.instance.Pitch; }
            set { this.instance.Pitch = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            SoundEffectInstanceWrapper other = obj as SoundEffectInstanceWrapper;
            if (other == null)
                return false;
            // Equality compares the wrapped SoundEffectInstance reference, not the wrappers
            // themselves.
            return other.instance == this.instance;
        }

        public bool Equals(SoundEffectInstanceWrapper effect)
        {
            if ((object) effect == null)
                return false;
            return effect.instance == this.instance;
        }

        public static bool operator ==(SoundEffectInstanceWrapper a, SoundEffectInstanceWrapper b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if ((object) a == null || (object) b == null)
                return false;
            // ReferenceEquals and the object casts check for null without recursing into this
            // operator.
            return a.instance == b.instance;
        }

        public static bool operator !=(SoundEffectInstanceWrapper a, SoundEffectInstanceWrapper b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Matches Equals: two wrappers of one instance hash alike.
            return instance.GetHashCode();
        }
    }
}
