/*
 * Plays an aggro animation on the mobile found for the action's character. The animation is either
 * queued as an AnimationAction that the action waits on, or started at once when Instant is set.
 * With no character or no matching mobile, the action simply ends.
 */
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.Graphics;
using MidBoss.GUI;
using Microsoft.Xna.Framework;

namespace MidBoss.Convo.Actions
{
    public class AggroAnim : ConvoAction
    {
        public AggroAnim() : base()
        {
        }

        public override void Start()
        {
            base.Start();
            if (this.Character == null)
            {
                ended = true;
                return;
            }
            IMobile mobile = Conversation.Game.FindCharacterEntity(Character) as IMobile;
            if (mobile == null)
            {
                ended = true;
                return;
            }
            // Any animation already running is cancelled before it is replaced.
            if (mobile.Animation != null) mobile.Animation.Cancel();
            mobile.Animation = new AggroAnimation(mobile);
            if (!Instant)
            {
                ActiveActions.AddToQueue(new AnimationAction(mobile, mobile.Animation));
                // If the animation is already cleared or finished after queuing, OnFinish would
                // never set ended, so the action ends here instead.
                if (mobile.Animation == null || mobile.Animation.Ended)
                {
                    ended = true;
                    return;
                }
                mobile.Animation.OnFinish += (a, c) => ended = true;
            }
            else
            {
                mobile.Animation.Start();
                ended = true;
            }
        }

        public bool Instant { get; set; }
    }
}
