/*
 * Builds a chain of Count hop animations on a mobile entity, linking each AnimationAction to the
 * one before it through Next, and queues only the head. The convo step ends at once while the hops
 * play on. Cancel cancels the head of the chain.
 */
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Convo.Actions
{
    public class Hopping : ConvoAction
    {
        int count = 1;
        double height = 10;
        double duration = 0.15;

        MidBoss.Combat.AnimationAction hopAction;

        public int Count { get { return count; } set { count = value; } }
        public double Height { get { return height; } set { height = value; } }
        public double Duration { get { return duration; } set { duration = value; } }

        public override void Start()
        {
            base.Start();

            IMobile mobile = Entity as IMobile;

            if (mobile != null)
            {
                // The first hop is set on the mobile directly; each later hop installs its own
                // animation when it starts.
                mobile.Animation = new HopAnimation(mobile, Height, AnimationType.Idle, Duration);
                Combat.AnimationAction last = new Combat.AnimationAction(mobile, mobile.Animation);
                hopAction = last;
                    // Count 3 adds links for i = 1 and 2 after the head, giving three hops; a
                    // Count of 1 or less queues the head alone.
                    for (int i = 1; i < Count; i++)
                    {
                        Combat.AnimationAction animAction = new Combat.AnimationAction(mobile, new HopAnimation(mobile, Height, AnimationType.Idle, Duration));
                        animAction._IsNext = true;
                        last.Next = animAction;
                        // Each closure captures the animAction declared inside this loop pass, so
                        // each link sets its own animation.
                        animAction.OnStart += (Combat.GameAction a) =>
                        {
                            mobile.Animation = animAction.Animation;
                        };
                        last = animAction;
                    }
                Combat.ActiveActions.AddToQueue(hopAction);
            }
            // Ends even when the entity is not a mobile, so the conversation is never held up.
            ended = true;
        }

        public override void Cancel()
        {
		    base.Cancel();
            if (hopAction != null)
            {
                hopAction.Cancel();
            }
        }
    }
}
