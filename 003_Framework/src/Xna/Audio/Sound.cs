/*
 * Plays sound effects with optional random pitch variation and keeps their volumes in step with
 * per-manager and global volume settings. A Sound, or a SoundGroup that picks one of several
 * effects per play, creates an instance and wraps it in an SFXInstance. It hands that to its own
 * SoundManager or, without one, to the general manager inside SoundScheduler. Each SoundManager
 * keeps the instances it is playing, advances their fades and rewrites their volume on Update
 * until they stop. SoundScheduler reaches the managers through weak references, and its Update
 * must be called for fades, volume changes and cleanup to happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Random;
using Galsavel.Framework.Threading;
using Galsavel.Framework.Time;
using Microsoft.Xna.Framework.Audio;

namespace Galsavel.Framework.Xna.Audio
{
    public class Sound : IDisposable
    {
        /// <summary>
        /// Step that random pitch offsets snap to when stepped is set.
        /// </summary>
        protected const float stepSize = 0.0833333358168602f;

        /// <summary>
        /// For a SoundGroup this holds whichever effect was picked last.
        /// </summary>
        protected volatile SoundEffect sound;
        private float pitchShift = 0f;
        private bool stepped = false;
        protected MersenneTwister rnd;
        private SoundManager manager;

        public Sound(SoundManager manager, SoundEffect sound, float pitchShift, bool stepped = false)
            : this(sound, pitchShift, stepped)
        {
            this.manager = manager;
        }

        public Sound(SoundEffect sound, float pitchShift, bool stepped = false)
        {
            this.sound = sound;
            this.pitchShift = pitchShift;
            this.stepped = stepped;
            // Each Sound has its own generator, used for pitch offsets and, in SoundGroup, for
            // picking a member.
            this.rnd = new MersenneTwister();
        }

        public SFXInstance Play()
        {
            return this.Play(1);
        }

        public virtual SFXInstance Play(float volume = 1f, float pan = 0f, float? pitch = null)
        {
            // get pitch value

            if (!pitch.HasValue && this.pitchShift > 0f)
            {
                // Maps NextDouble's [0, 1) onto [-pitchShift, pitchShift): with pitchShift 0.2 and
                // a draw of 0.9, (0.9 - 0.5) × 2 × 0.2 = 0.16. An explicit pitch argument skips
                // this and the stepping below.
                pitch = ((float) this.rnd.NextDouble() - 0.5f) * 2f * this.pitchShift;

                // there can be a set of possible pitch values if this sound is 'stepped'

                if (this.stepped)
                {
                    // The int cast truncates toward zero, so the offset snaps to a multiple of
                    // stepSize no farther from zero: 0.16 / stepSize is about 1.92 and becomes 1
                    // step, and -0.16 becomes -1 step.
                    pitch = (int) (pitch.Value / stepSize) * stepSize;
                }

            }
            else
            if (!pitch.HasValue)
            {
                pitch = 0;
            }

            // create the sound

            var snd = this.CreateInstance();
            // PlayInstance overwrites this with the base volume multiplied by the manager's volume
            // factors.
            snd.Volume = volume;
            snd.Pitch = pitch.Value;
            snd.Pan = pan;

            // The requested volume becomes BaseVolume, the value that fades and later volume
            // changes start from.
            var sfx = new SFXInstance(new SoundEffectInstanceWrapper(snd, this.Duration), volume);

            // if this is a sound with a manager, send the newly created instance to this manager, otherwise
            // create it and 'play' it through the sound scheduler.

            if (this.manager != null)
            {
                this.manager.PlayInstance(sfx);
            }
            else
            {
                SoundScheduler.PlayUnmanagedInstance(sfx);
            }

            return sfx;
        }

        protected virtual SoundEffectInstance CreateInstance()
        {
            // The default builds the instance from the current sound field, which SoundGroup swaps
            // before each play.
            return sound.CreateInstance();
        }

        public override string ToString()
        {
            string str = this.GetType().Name;

            if (!string.IsNullOrEmpty(this.Name))
                str += ":" + this.Name;

            return str;
        }

        public virtual void Dispose()
        {
            if (this.sound != null && !this.sound.IsDisposed)
                this.sound.Dispose();

            // Clearing the field makes IsDisposed report true from here on.
            this.sound = null;
        }

        public virtual string Name
        {
            get { return this.sound.Name; }
        }

        public virtual bool IsDisposed
        {
            // True once Dispose has run, or when the wrapped effect was disposed elsewhere.
            get { if ((this.sound == null) || (this.sound.IsDisposed)) return true; return false; }
        }

        public float PitchShift
        {
            get { return this.pitchShift; }
            set { this.pitchShift = value; }
        }

        public bool Stepped
        {
            get { return this.stepped; }
            set { this.stepped = value; }
        }

        public SoundEffect SoundEffect
        {
            get { return this.sound; }
            set { this.sound = value; }
        }

        public SoundManager Manager
        {
            get { return this.manager; }
            set { this.manager = value; }
        }

        public virtual TimeSpan Duration
        {
            get { return this.sound.Duration; }
        }
    }

    // -----------------------------

    public class SoundGroup : Sound
    {
        /// <summary>
        /// The pool a play picks from, either the given effects or the effects flattened out of the
        /// given sounds.
        /// </summary>
        private SoundEffect[] sounds;

        public SoundGroup(float pitchShift, params SoundEffect[] sounds)
            : this(pitchShift, false, sounds)
        {
        }

        public SoundGroup(float pitchShift, bool stepped, params SoundEffect[] sounds)
            : base(null, pitchShift, stepped)
        {
            // The first effect becomes current so Name and Duration have something to read before
            // the first Play.
            if (sounds.Length > 0)
            {
                this.sound = sounds[0];
            }

            this.sounds = sounds;
        }

        public SoundGroup(float pitchShift, params Sound[] sounds)
            : this(pitchShift, false, sounds)
        {
        }

        /// <summary>
        /// Passing null selects the constructor without a manager, so a group plays through
        /// SoundScheduler unless Manager is set later.
        /// </summary>
        public SoundGroup(float pitchShift, bool stepped, params Sound[] sounds)
            : base(null, pitchShift, stepped)
        {
            List<SoundEffect> allSounds = new List<SoundEffect>(sounds.Length);
            foreach (Sound sound in sounds)
            {
                allSounds.AddRange(LoadSoundsFromSound(sound));
            }

            // Here sound stays null until the first Play picks one.
            this.sounds = allSounds.ToArray();
        }

        private SoundEffect[] LoadSoundsFromSound(Sound sound)
        {
            // A nested group contributes all of its effects, and any other Sound only its current
            // SoundEffect, so groups of groups flatten into one pool.
            SoundGroup group = sound as SoundGroup;
            if (group != null)
                return group.sounds;
            return new SoundEffect[] { sound.SoundEffect };
        }

        public override SFXInstance Play(float volume = 1f, float pan = 0, float? pitch = null)
        {
            // pick a random sound to play

            int index = this.rnd.Next(this.sounds.Length);
            // Next(n) returns 0 to n-1, so each pooled effect is equally likely. The pick is
            // stored in sound so that base.Play creates its instance from it.
            this.sound = this.sounds[index];

            // play the sound

            return base.Play(volume, pan, pitch);
        }
    }

    // -----------------------------

    public class SFXInstance : IEquatable<SFXInstance>
    {
        /// <summary>
        /// Two SFXInstances are equal when they hold the same Instance object.
        /// </summary>
        public IAudioInstance Instance;

        /// <summary>
        /// Volume before the manager's factors are applied; fades change this value.
        /// </summary>
        public float BaseVolume;

        public Duration FadeDuration;

        private float fromVolume, toVolume;
        /// <summary>
        /// Null until the first Update after a fade begins, which records the game time the fade is
        /// measured from.
        /// </summary>
        private TimeSpan? fadeStartTime = null;

        public SFXInstance(IAudioInstance instance, float baseVolume)
        {
            this.Instance = instance;
            this.BaseVolume = baseVolume;
        }

        /// <summary>
        /// Copies volume and fade state but not Instance, so the receiver keeps its own audio while
        /// carrying on the other's fade.
        /// </summary>
        public void CopyFrom(SFXInstance instance)
        {
            this.BaseVolume = instance.BaseVolume;
            this.FadeDuration = instance.FadeDuration;
            this.fromVolume = instance.fromVolume;
            this.toVolume = instance.toVolume;
            this.fadeStartTime = instance.fadeStartTime;
        }

        /// <summary>
        /// The fade starts from the current BaseVolume, and clearing the start time lets the next
        /// Update anchor it, so calling this mid-fade starts over from the volume reached so far.
        /// </summary>
        public void FadeToVolume(float volume, TimeSpan time)
        {
            this.FadeDuration = new Duration(time);
            this.fromVolume = this.BaseVolume;
            this.toVolume = volume;
            this.fadeStartTime = null;
        }

        public void Update(TimeSpan totalGameTime)
        {
            if (this.FadeDuration != null)
            {
                if (!this.fadeStartTime.HasValue)
                {
                    // The first Update only records the start; the volume begins changing on the
                    // following one.
                    this.fadeStartTime = totalGameTime;
                }
                else
                {
                    this.FadeDuration.SetElapsed(totalGameTime - this.fadeStartTime.Value);
                    this.BaseVolume = Calc.Lerp(this.fromVolume, this.toVolume, this.FadeDuration.Modifier);

                    if (this.FadeDuration.Ended)
                        this.FadeDuration = null;
                }
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            SFXInstance other = obj as SFXInstance;
            if (other == null)
                return false;
            return other.Instance == this.Instance;
        }

        public bool Equals(SFXInstance effect)
        {
            if ((object) effect == null)
                return false;
            return effect.Instance == this.Instance;
        }

        public static bool operator ==(SFXInstance a, SFXInstance b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if ((object) a == null || (object) b == null)
                return false;
            return a.Instance == b.Instance;
        }

        public static bool operator !=(SFXInstance a, SFXInstance b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Hashes the same Instance that equality compares, so hash-based lookups agree with
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Instance.GetHashCode();
        }
    }

    // -----------------------------

    public class SoundManager
    {
        // this is the list of currently playing instances
        private List<SFXInstance> instances;

        /// <summary>
        /// Per-manager factor. The effective volume of an instance is BaseVolume × volume ×
        /// masterVolume × mixVolume, e.g. 0.8 × 0.5 × 1 × 0.5 = 0.2.
        /// </summary>
        private float volume = 1;
        private float mixVolume = 1;
        /// <summary>
        /// Shared by every manager. Its setter touches no instance, so a change reaches each
        /// instance on its manager's next Update.
        /// </summary>
        private static float masterVolume = 1;

        public SoundManager()
        {
            this.instances = new List<SFXInstance>();

            // The registration is weak, so the scheduler does not keep this manager alive.
            SoundScheduler.RegisterScheduler(this);
        }

        /// <summary>
        /// Adds the given instance to the update list and plays it.
        /// </summary>
        /// <param name="instance">The sound instance to play and add.</param>
        public void PlayInstance(SFXInstance instance)
        {
            // set the instance volume to this managers volume
            instance.Instance.Volume = instance.BaseVolume * this.volume * SoundManager.masterVolume * this.mixVolume;

            // if this instance isn't already being managed here...
            if (!this.instances.Contains(instance))
            {
                // Contains goes through SFXInstance.Equals, so playing the same instance again
                // does not add it twice.
                this.instances.Add(instance);
            }

            // a stopped instance is started, any other is resumed
            if (instance.Instance.State == SoundState.Stopped)
            {
                instance.Instance.Play();
            }
            else
            {
                instance.Instance.Resume();
            }
        }

        public void Update(TimeSpan totalGameTime)
        {
            // Walking backward lets RemoveAt drop stopped instances without skipping the next
            // entry.
            for (int i = this.instances.Count - 1; i >= 0; i--)
            {
                SFXInstance instance = this.instances[i];

                // The fade advances before the volume check, so a changed BaseVolume is applied in
                // the same Update.
                instance.Update(totalGameTime);

                if (instance.Instance.State == SoundState.Stopped)
                {
                    // A stopped instance leaves the list and is no longer updated; the
                    // SoundEffectInstance wrapper also reports disposed instances as stopped.
                    this.instances.RemoveAt(i);
                }
                else
                if (instance.BaseVolume * this.volume * SoundManager.masterVolume * this.mixVolume != instance.Instance.Volume)
                {
                    // Written only when it differs, which picks up changes to BaseVolume or to
                    // masterVolume.
                    instance.Instance.Volume = instance.BaseVolume * this.volume * SoundManager.masterVolume * this.mixVolume;
                }
            }
        }

        public float Volume
        {
            get 
            { 
                return this.volume;
            } 
            set 
            { 
                // Out-of-range values are clamped, so 1.5 becomes 1, and every managed instance is
                // updated at once with the clamped product.
                this.volume = Calc.Clamp(value, 0, 1);

                foreach (SFXInstance instance in this.instances)
                {
                    instance.Instance.Volume = Calc.Clamp(instance.BaseVolume * this.volume * SoundManager.masterVolume * this.mixVolume, 0, 1);
                }
            }
        }

        public float MixVolume
        {
            get
            {
                return this.mixVolume;
            }
            set
            {
                // Clamps and updates instances the same way as Volume, as a separate factor
                // multiplied in alongside it.
                this.mixVolume = Calc.Clamp(value, 0, 1);

                foreach (SFXInstance instance in this.instances)
                {
                    instance.Instance.Volume = Calc.Clamp(instance.BaseVolume * this.volume * SoundManager.masterVolume * this.mixVolume, 0, 1);
                }
            }
        }

        public static float MasterVolume
        {
            get { return SoundManager.masterVolume; }
            // Not clamped, unlike the per-manager factors.
            set { if (SoundManager.masterVolume != value) SoundManager.masterVolume = value; }
        }
    }

    // -----------------------------

    /// <summary>
    /// This class manages the updating of all per-game sound managers, and manages a general
    /// sound manager for all instances that are not managed by a sound manager.
    /// </summary>
    public static class SoundScheduler
    {
        private static Lock loadingLock;
        // this is a weak list of sound managers
        private static List<WeakReference> managers;
        // this is the manager for unmanaged instances
        private static SoundManager generalManager;

        static SoundScheduler()
        {
            loadingLock = new Lock();
            // managers must exist before generalManager is built, because the SoundManager
            // constructor registers itself in this list.
            managers = new List<WeakReference>();
            // Held in a static field, so its weak entry in managers is never cleared.
            generalManager = new SoundManager();
        }

        /// <summary>
        /// Adds the given sound manager to the weak-list of sound managers to update.
        /// </summary>
        /// <param name="manager">The sound manager to add.</param>
        public static void RegisterScheduler(SoundManager manager)
        {
            WeakReference reference = new WeakReference(manager);
            managers.Add(reference);
        }

        /// <summary>
        /// Updates all registered sound managers.
        /// </summary>
        /// <param name="totalGameTime"></param>
        public static void Update(TimeSpan totalGameTime)
        {
            // The general manager is private and reset to 1 here, so unmanaged sounds follow only
            // their BaseVolume and the master volume.
            if (generalManager.Volume != 1f)
            {
                generalManager.Volume = 1f;
            }

            generalManager.Update(totalGameTime);

            // Runs backward so entries of collected managers can be removed in place, while each
            // surviving manager updates its own instances.
            for (int i = managers.Count - 1; i >= 0; i--)
            {
                WeakReference reference = managers[i];
                SoundManager manager = reference.Target as SoundManager;

                if (manager == null)
                {
                    managers.RemoveAt(i);
                }
                else
                {
                    manager.Update(totalGameTime);
                }
            }
        }

        /// <summary>
        /// Plays the given instance without adding it to a sound manager.
        /// </summary>
        /// <param name="instance">The instance to play.</param>
        public static void PlayUnmanagedInstance(SFXInstance instance)
        {
            generalManager.PlayInstance(instance);
        }
    }
}
