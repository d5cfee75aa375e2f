/*
 * Shows power passing from one entity to another. The animation runs for twice
 * powerTransferDuration; on its first tick it attaches and starts a PossessEmitter on the target,
 * flowing from Parent to target for the first half-second, and plays the depossess sound.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using System;

namespace MidBoss.Graphics
{
    public class DrainAnimation : Animation {
        private static readonly TimeSpan powerTransferDuration = TimeSpan.FromSeconds(0.5);

        private bool powerTransferStarted;
        private IEntity target;

        public DrainAnimation(IEntity entity, IEntity target)
            : base(AnimationType.Scaled, entity, powerTransferDuration) {
                this.target = target;

                // The base gets 0.5 s, and this raises it to 1 s, so the animation outlasts the
                // emitter by half a second.
                duration += powerTransferDuration;
        }

        public override void Animate(TimeSpan elapsed) {
            base.Animate(elapsed);

            // The flag makes the emitter and sound fire once, on the first Animate tick.
            if(!powerTransferStarted) {
                powerTransferStarted = true;

                var emitter = new PossessEmitter(Parent, target, powerTransferDuration, null, false);
                target.AttachEmitter(emitter);
                emitter.Start();

                var sound = Resources.GetSound("sound_depossess");
                if(sound != null) {
                    sound.Play(1, 0, 0.15f);
                }
            }
        }
    }
}
