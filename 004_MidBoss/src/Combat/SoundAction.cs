/*
 * Pausing game action that pauses its source and plays a sound. It reports itself ended once the
 * sound instance stops, or right away if no sound was played.
 */
using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework.Audio;
using MidBoss.Entities;

namespace MidBoss.Combat
{
    public class SoundAction : GameAction
    {
        private Sound sound;
        private SFXInstance soundInstance;

        public SoundAction(IMobile source, Sound sound, bool play = true) : base(source)
        {
            this.sound = sound;

            if (play)
            {
                // With play true, the constructor starts the action at once; pass false to call
                // Start later.
                Start();
            }
        }

        public override void Start()
        {
            base.Start();

            if (!Cancelled)
            {
                Source.Pause();

                // The sound plays only if pausing actually took effect; otherwise soundInstance
                // stays null.
                if (Source.Paused && sound != null)
                {
                    soundInstance = sound.Play();
                }
            }
        }

        public override bool Ended
        {
            get
            {
                if (!base.Ended)
                {
                    if (started)
                    {
                        // A started action without a sound instance (null sound, or a source that
                        // did not pause) counts as ended at once.
                        if (soundInstance == null)
                            return true;

                        return soundInstance.Instance.State == SoundState.Stopped;
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Empty on purpose: the end state is read from the sound instance instead.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {

        }

        public override bool Pauses => true;
    }
}
