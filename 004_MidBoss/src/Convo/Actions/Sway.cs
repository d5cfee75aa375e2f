/*
 * Starts a rocking idle animation on a mobile entity and ends the step at once, leaving the
 * animation running. Cancel stops the animation only while it is still the rocking one.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Convo.Actions
{
    public class Sway : ConvoAction
    {
        public Sway()
        {
        }

        public override void Start()
        {
            base.Start();

            IMobile mobile = Entity as IMobile;

            if (mobile != null)
            {
                mobile.Animation = new MidBoss.Graphics.IdleAnimRocking(mobile);
                mobile.Animation.Start();
            }
            ended = true;
        }

        public override void Cancel()
        {
		    base.Cancel();
            IMobile mobile = Entity as IMobile;

            // The type check leaves alone any animation that replaced the rocking one.
            if (mobile != null && mobile.Animation is IdleAnimRocking)
            {
                mobile.Animation.Cancel();
            }
        }
    }
}
