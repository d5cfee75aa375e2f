/*
 * Plays a 0.8-second aggro reaction on a mobile: an optional sound, and an AggroEmitter that lasts
 * as long as the animation. When Engine.OtherAnimations is on, it also turns the sprite to face
 * the target and runs a hop whose height is written into the parent each frame and reset at the
 * end.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class AggroAnimation : Animation
    {
        private readonly Sound sound;
        private Hop hop;
        private int originalHeight;

        public AggroAnimation(IMobile mobile, Sound sound = null) 
            : base(AnimationType.Other, mobile, TimeSpan.FromSeconds(0.8))
        {
            this.sound = sound;
            pauses = Engine.OtherAnimations;
        }

        public override void Start()
        {
            base.Start();

            //Play our little sound
            if(sound != null)
                sound.Play();

            //Add our little messenger
            var messenger = new AggroEmitter(Parent, this.Duration);
            this.Parent.AttachEmitter(messenger);

            //Face our target
            if (Engine.OtherAnimations)
            {
                var mobile = Parent as IMobile;
                var target = mobile?.Target;
                if (target != null && Parent.Sprite != null)
                    Parent.Sprite.Mirrored = (target.X - target.Y > Parent.X - Parent.Y);

                //We need the hop effect
                hop = new Hop(8, this.duration.Divide(4d));
                // Saved so Finish can restore the height. The hop runs for a quarter of 0.8 s,
                // which is 0.2 s.
                originalHeight = Parent.Height;
            }
        }

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            // hop exists only if Engine.OtherAnimations was on at Start; otherwise the height is
            // never touched.
            if (hop != null)
            {
                hop.Update(elapsed);
                Parent.Height = Calc.Round(hop.Height);
            }
        }

        public override void Finish()
        {
            base.Finish();

            // A cancelled animation leaves the height where the hop last set it.
            if (hop != null && !cancelled)
                Parent.Height = this.originalHeight;
        }
    }
}
