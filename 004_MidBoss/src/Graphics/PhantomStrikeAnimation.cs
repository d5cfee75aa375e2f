/*
 * An attack animation that blinks its entity out at the start of a phantom strike or back in at
 * its end, through a BlinkEmitter. The emitter starts once Delay has elapsed, either in Start or
 * on a later Animate. The start version records the entity's alpha and plays a sound. The end
 * version restores the alpha recorded by its linked start animation, inAnim, when the blink
 * finishes.
 */
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;
using System;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
    public class PhantomStrikeAnimation : Animation
    {
        public PhantomStrikeAnimation(IEntity entity, bool isEnd, PhantomStrikeAnimation inAnim = null) 
            : base(AnimationType.Attack, entity, TimeSpan.FromSeconds(.15))
        {
            this.isEnd = isEnd;
            this.inAnim = inAnim;
        }

        PhantomStrikeAnimation inAnim;

        private float? parentAlpha;


        BlinkEmitter blinkEmitter;
        private bool isEnd;

        public override void Start()
        {
            base.Start();

            // With a non-zero delay, Animate starts the emitter instead once time reaches Delay.
            // The null check there keeps it from starting twice.
            if (Delay == TimeSpan.Zero)
                StartEmitter();
        }


        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            if (time >= Delay && blinkEmitter == null)
                StartEmitter();
        }

        private void StartEmitter()
        {
            if (!isEnd)
                parentAlpha = Parent.Alpha;

            if (!cancelled)
            {
                blinkEmitter = new BlinkEmitter(Parent, duration, isEnd);

                if (isEnd)
                    blinkEmitter.OnFinish += () => Parent.Alpha = inAnim.ParentAlpha;

                blinkEmitter.Start();

                if (!isEnd)
                {
                    var phantom = Resources.GetSound("sound_stamina");
                    if (phantom != null)
                        phantom.Play();
                }
            }
        }

        /// <summary>
        /// Falls back to the current alpha when nothing was recorded, as for end animations or
        /// before the emitter starts.
        /// </summary>
        public float ParentAlpha => parentAlpha != null ? parentAlpha.Value : Parent.Alpha;

        private TimeSpan delay;
        public TimeSpan Delay
        {
            get { return delay; }
            set
            {
                // The delay is folded into duration: .15 plus a Delay of .1 gives .25. Setting
                // Delay to .05 afterwards gives .2, because the old delay is removed first.
                duration -= delay;
                delay = value;
                duration += delay;
            }
        }
    }
}
