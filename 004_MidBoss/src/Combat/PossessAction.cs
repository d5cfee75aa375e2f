/*
 * Pause action that ends only once WindowClosed is set and, if a lerp is running, once LerpTime
 * has passed since the lerp began.
 */
using System;
using MidBoss.Entities;
using Galsavel.Framework.Xna;

namespace MidBoss.Combat
{
    public class PossessAction : PauseAction
    {
        private TimeSpan lerpStart;
        private bool lerping;

        public PossessAction(IMobile source) : base(source, (Func<bool>)null)
        {
            // The end condition is given as a lambda, so it is evaluated against the current
            // properties every time it is checked.
            endedFunc = () => WindowClosed && (!lerping || Timing.GameTime >= lerpStart + LerpTime);
        }

        public bool WindowClosed { get; set; }

        public bool Lerping
        {
            get
            {
                return lerping;
            }

            set
            {
                lerping = value;
                // Setting Lerping to either true or false restarts the lerp timer at the current
                // game time.
                lerpStart = Timing.GameTime;
            }
        }

        public TimeSpan LerpTime { get; set; }
    }
}
