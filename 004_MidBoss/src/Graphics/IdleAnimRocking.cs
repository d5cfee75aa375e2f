/*
 * Idle animation that rocks its entity's Rotation through one sine cycle over 1.5 seconds, tilting
 * first one way or the other at random, and zeroes Rotation on Cancel or a normal Finish.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework;

    public class IdleAnimRocking : Animation
    {
        int direction;

        public IdleAnimRocking(IEntity entity) : base(AnimationType.Idle, entity, TimeSpan.FromSeconds(1.5))
        {
            direction = new Random().NextDouble() < 0.5 ? -1 : 1;
        }

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            var perc = time.Divide(duration);
            // The sine is scaled to at most 1/12 rad and snapped to steps of 0.015: at perc 0.25,
            // 1/12 ≈ 0.0833, divided by 0.015 ≈ 5.56, floored to 5, giving 0.075 rad times
            // direction.
            Parent.Rotation = Calc.Floor((float)Math.Sin(perc * ((float)Math.PI * 2)) / 12f / 0.015f) * 0.015f * direction;
        }

        public override void Cancel()
        {
            base.Cancel();
            Parent.Rotation = 0;
        }

        public override void Finish()
        {
            base.Finish();
            if (!cancelled)
                Parent.Rotation = 0;
        }
    }
}
