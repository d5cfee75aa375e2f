/*
 * Plays the reward animation for the king entity on the player's mobile, queued as an active
 * AnimationAction. The convo step stays running until that animation action finishes.
 */
using MidBoss.Combat;

namespace MidBoss.Convo.Actions
{
    public class CratefishRewardsAction : ConvoAction
    {
        public CratefishRewardsAction()
        {

        }

        public override void Start()
        {
            base.Start();
            AnimationAction animAction = new AnimationAction(Engine.Player.Mobile,
                new Graphics.CratefishRewardsAnimation((Entities.CratefishKing)this.Entity, Engine.Player.Mobile));
            animAction.OnFinish += animAction_OnFinish;
            Combat.ActiveActions.InsertActive(animAction);
        }

        void animAction_OnFinish(MidBoss.Combat.GameAction action)
        {
            // Ended stays false until here, so the conversation waits for the animation.
            ended = true;
        }
    }
}
