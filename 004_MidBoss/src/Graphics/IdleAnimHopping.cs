/*
 * Idle animation that makes its entity do two matching hops within 0.45 seconds by driving
 * Parent.Height from Hop objects. Start builds the hops. Animate feeds elapsed time to the first
 * hop until it reports Done, then to the second. Cancel or a normal Finish puts the height back to
 * 0.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework;

    public class IdleAnimHopping : Animation
    {
        Hop hop1, hop2;

        public IdleAnimHopping(IEntity entity) : base(AnimationType.Idle, entity, TimeSpan.FromSeconds(0.45))
        {
        }

        public override void Start()
        {
            base.Start();
            hop1 = new Hop(5, duration.Divide(2));
            // The second hop copies the first hop's MaxHeight and half-length Duration, so both
            // hops are the same and together span the animation.
            hop2 = new Hop(hop1.MaxHeight, hop1.Duration);
        }

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            if (!hop1.Done)
            {
                hop1.Update(elapsed);

                Parent.Height = (int)hop1.Height;
            }
            else
            {
                hop2.Update(elapsed);

                Parent.Height = (int)hop2.Height;
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            Parent.Height = 0;
        }

        public override void Finish()
        {
            base.Finish();
            if (!cancelled)
                Parent.Height = 0;
        }
    }
}
