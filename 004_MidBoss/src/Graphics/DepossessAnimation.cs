/*
 * Hands an entity's visible presence from the possessing source to the target over 0.75 seconds.
 * Start plays the optional sound, attaches a DepossessEmitter to the target that runs 1.33 times
 * the duration, and hides the target. Animate then cross-fades alpha from source to target, and
 * Finish leaves the target fully visible unless the animation was cancelled.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using System;

namespace MidBoss.Graphics
{
    public class DepossessAnimation : Animation {
        private IMobile target;
        private Sound sound;
        private TimeSpan totalElapsed;

        public DepossessAnimation(IMobile possessionSource, IMobile possessionTarget, Sound sound)
            : base(AnimationType.Scaled, possessionSource, TimeSpan.FromSeconds(0.75)) {
                this.sound = sound;
                this.target = possessionTarget;
                pauses = true;
        }
   
        public override void Start() {
            base.Start();
           
            if(sound != null) sound.Play();

            var emitter = new DepossessEmitter(duration.Multiply(1.33));
            target.AttachEmitter(emitter);

            // The target begins at zero so the fade-in in Animate starts from nothing.
            target.Alpha = 0;
        }

        public override void Animate(TimeSpan elapsed) {
            base.Animate(elapsed);
            totalElapsed += elapsed;

            // The fade spans duration/1.5 (0.5 s of the 0.75 s), clamped; at 0.25 s t is 0.5, so
            // both are half visible, and after 0.5 s source stays 0 and target 1.
            float t = Calc.Clamp((float)totalElapsed.Divide(duration.Divide(1.5)), 0f, 1f);
            Parent.Alpha = 1f - t;
            target.Alpha = t;
        }

        public override void Finish() {
            base.Finish();
            // Forces full visibility in case the last tick left t below 1; a cancelled run keeps
            // whatever alpha it reached.
            if(!cancelled) target.Alpha = 1;
        }
    }
}
