/*
 * Animation in which one mobile possesses another: over one second the source fades out, while the
 * target hops, slides to its Position offset by 0.5 on each axis, and turns to an upright
 * rotation. Start plays the possessing sound, attaches a PossessEmitter, shakes the camera and
 * records the target's starting pose. Animate interpolates from that pose using its own running
 * total. A normal Finish snaps the target to its final pose, plays the giggle and attaches a
 * GrinEmitter.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework;
    using Galsavel.Framework.Easing;
    using Galsavel.Framework.Xna.Audio;
    using Microsoft.Xna.Framework;

    public class PossessAnimation : Animation
    {
        IMobile target;
        Sound sndPossessing;
        Sound sndGiggle;
        Hop hop;
        Vector2 fromPos, toPos;
        TimeSpan totalElapsed;
        float fromRot, toRot;
        CubicEase ease;

        public PossessAnimation(IMobile possessionSource, IMobile possessionTarget, Sound possessing, Sound giggle) : base(AnimationType.Scaled, possessionSource, TimeSpan.FromSeconds(1))
        {
            this.sndPossessing = possessing;
            this.sndGiggle = giggle;
            this.target = possessionTarget;
            pauses = true;
        }

        public override void Start()
        {
            base.Start();

            if (sndPossessing != null)
                sndPossessing.Play();
            var emitter = new PossessEmitter(Parent, target, TimeSpan.FromSeconds(1.25));
            Parent.AttachEmitter(emitter);
            ease = new CubicEase(EaseMode.Out);
            hop = new Hop(20, duration);
            fromPos = target.DisplayPosition;
            toPos = new Vector2(target.Position.X + 0.5f, target.Position.Y + 0.5f);
            fromRot = target.Rotation;
            // The target turns toward whichever of 0 or 2π is closer: rotation 4 is about 2.28
            // from 2π, so it ends at 2π instead of unwinding 4 radians.
            if (target.Rotation < (float)Math.PI * 2 - target.Rotation)
                toRot = 0;
            else
                toRot = (float)Math.PI * 2;
            // The shake lasts 1.25 times the emitter's EmitDuration.
            Engine.Renderer.Camera.Shake(0.2f, emitter.EmitDuration.Multiply(1.25), false, roundValue: true);
        }

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            totalElapsed += elapsed;
            var perc = (float)totalElapsed.Divide(duration);
            hop.Update(elapsed);
            target.Height = Calc.Floor(hop.Height);
            target.DisplayPosition = Vector2.Lerp(fromPos, toPos, perc);
            target.Rotation = Calc.Lerp(fromRot, toRot, perc);
            // The cubic ease-out makes the source's alpha fall fastest early in the animation.
            Parent.Alpha = 1 - ease.EaseF(perc);
        }

        public override void Finish()
        {
            base.Finish();

            if (!cancelled)
            {
                target.Height = 0;
                target.Rotation = 0;
                target.DisplayPosition = toPos;
                var emitter = new GrinEmitter(target, TimeSpan.FromSeconds(2));

                if (sndGiggle != null)
                    sndGiggle.Play();

                target.AttachEmitter(emitter);
            }
        }
    }
}
