/*
 * StompAnimation makes an entity hop up and drop back over 0.4 seconds. The entity's height is
 * driven from the animation clock. Start plays a sound chosen by how the entity moves. Animate
 * sets Parent.Height on every tick, rising for the first 0.3 s and falling for the last 0.1 s.
 * Cancel and Finish both put the height back to zero, and only a finish that was not cancelled
 * spawns impact particles and shakes the camera.
 */
using System;
using MidBoss.Entities;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Audio;

namespace MidBoss.Graphics
{
    public class StompAnimation : Animation
    {
        /// <summary>
        /// The two phase lengths are summed in the constructor to give the base animation its 0.4 s
        /// total duration.
        /// </summary>
        private static TimeSpan jumpTime = TimeSpan.FromSeconds(0.3);
        private static TimeSpan fallTime = TimeSpan.FromSeconds(0.1);

        private EasingFormula jumpEase = new SineEase(EaseMode.Out);
        private EasingFormula fallEase = new QuadraticEase(EaseMode.In);
        private float jumpHeight = 40f;

        public StompAnimation(IEntity entity) 
            : base(AnimationType.Attack, entity, jumpTime + fallTime)
        {
            
        }

        public override void Start()
        {
            base.Start();

            if (!cancelled)
            {
                var mobile = Parent as IMobile;
                Sound sound;
                // Flying entities play wing beats only if winged and are otherwise silent, while
                // grounded entities play the jump sound.
                if (mobile != null && mobile.Flies)
                {
                    if (mobile.Winged)
                        sound = Resources.GetSound("sound_wing_beats");
                    else 
                        sound = null;
                }
                else
                    sound = Resources.GetSound("sound_jump");
                sound?.Play();
            }

        }

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            if (time >= jumpTime)
            {
                // In the fall phase, time 0.35 s gives spot (0.35-0.3)/0.1 = 0.5, halfway through
                // the eased descent from jumpHeight to 0.
                var spot = Calc.Clamp((float)(time - jumpTime).Divide(fallTime), 0f, 1f);
                Parent.Height = Calc.Round(Calc.Lerp(jumpHeight, 0, jumpEase.EaseF(spot)));
            }
            else
            {
                // The 1.3 multiplier makes the rise reach full height at about 0.23 s and hold it
                // until 0.3 s. For example, time 0.15 s gives spot 0.5, which becomes 0.65 before
                // easing.
                var spot = Calc.Clamp((float)time.Divide(jumpTime), 0f, 1f);
                Parent.Height = Calc.Round(Calc.Lerp(0, jumpHeight, jumpEase.EaseF(Calc.Clamp(spot * 1.3f, 0, 1))));
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            // Height is reset so a cancelled stomp never leaves the entity floating.
            Parent.Height = 0;
        }

        public override void Finish()
        {
            base.Finish();

            Parent.Height = 0;

            // Impact particles and camera shake happen only when the stomp runs to completion.
            if (!cancelled)
            {
                var impact = new ImpactEmitter(Parent)
                {
                    Spread = 2,
                    Size = 1
                };
                impact.Start();


                Engine.Renderer.Camera.Shake(1f);
            }
        }
    }
}
