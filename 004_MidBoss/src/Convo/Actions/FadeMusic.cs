/*
 * Starts a music fade in or out over Duration, one second by default, and ends at once without
 * waiting for the fade to finish.
 */
using System;

namespace MidBoss.Convo.Actions
{
    public class FadeMusic : ConvoAction
    {
        public FadeMusic()
        {
            Duration = TimeSpan.FromSeconds(1);
        }
        /// <summary>
        /// True fades in; false, the default, fades out.
        /// </summary>
        public bool In { get; set; }
        public TimeSpan Duration { get; set; }

        public override void Start()
        {
            base.Start();

            if (In)
            {
                Engine.Music.FadeIn(Duration);
            }
            else
            {
                Engine.Music.FadeOut(Duration);
            }

            ended = true;
        }
    }
}
