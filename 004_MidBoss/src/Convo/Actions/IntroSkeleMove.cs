/*
 * Walks the entity along a path to its already-set destination, then ties this step's end to the
 * AnimationAction that is active afterward. When that animation finishes, the step ends and
 * advances the conversation itself; with no such active action it ends at once.
 */
using MidBoss.Combat;

namespace MidBoss.Convo.Actions
{
    public class IntroSkeleMove : ConvoAction
    {
        MidBoss.Combat.AnimationAction animAction;

        public IntroSkeleMove()
        {
        }

        public override void Start()
        {
            base.Start();

            var mobile = Entity as Entities.IMobile;
            if (mobile != null)
            {
                mobile.PathToDestination();
                mobile.FollowPath();
            }

            // No active action, or one that is not an AnimationAction, counts as nothing to wait
            // for.
            if (ActiveActions.ActiveAction == null ||
                !(ActiveActions.ActiveAction is MidBoss.Combat.AnimationAction))
            {
                ended = true;
            }
            else
            {
                if (!Cancelled)
                {
                    animAction = (MidBoss.Combat.AnimationAction)ActiveActions.ActiveAction;
                    animAction.OnFinish += (GameAction a) =>
                    {
                        ended = true;
                        // This runs from the callback after Start has returned, so the
                        // conversation has to be advanced from here.
                        Conversation.Next();
                    };
                }
            }
        }


        public override void Cancel()
        {
		    base.Cancel();
            if (animAction != null)
            {
                // Also cancels the active animation this step was waiting on.
                animAction.Cancel();
            }
        }
    }
}
