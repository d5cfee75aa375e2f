using System;
using Microsoft.Xna.Framework;
using MidBoss.Combat;

namespace MidBoss.Convo.Actions
{
    public class IntroExitGameAction : GameAction
    {
        bool done;

        public override bool Ended
        {
            get
            {
                return base.Ended || done;
            }
        }

        public override bool Pauses
        {
            get
            {
                return true;
            }
        }

        public IntroExitGameAction(Entities.IMobile mobile)
            : base(mobile)
        {

        }

        public override void Update(TimeSpan totalGameTime)
        {
            if (!done)
            {
                if (!Source.Moving)
                {
                    var pos = Source.Position;
                    var dest = Source.Destination;
                    if (dest != null && pos == dest)
                    {
                        done = true;
                    }
                    else
                    {
                        Source.PathToDestination();
                        Source.FollowPath();
                        if (!Combat.ActiveActions.HasActiveAction)
                        {
                            Combat.ActiveActions.MakeActive(this);
                        }
                        else if (Combat.ActiveActions.ActiveAction != this &&
                            Combat.ActiveActions.ActiveAction.Next != this)
                        {
#if DEBUG
                            System.Diagnostics.Debug.Assert(false, "Set another active action for IntroExitGameAction");
#endif
                            Combat.ActiveActions.ActiveAction.Next = this;
                        }
                    }
                }
            }
        }
    }
    public class IntroExit : ConvoAction
    {
        IntroExitGameAction skeleExit;
        IntroExitGameAction zombieExit;

        public override void Start()
        {
            base.Start();
            var player = Engine.Player.Mobile;
            var level = player.World;
            var skeleton = level.FindEntity(typeof(Entities.Special.CutsceneSkeleton)) as Entities.IMobile;
            var zombie = level.FindEntity(typeof(Entities.Special.CutsceneZombie)) as Entities.IMobile;
            skeleExit = new IntroExitGameAction(skeleton);
            Combat.ActiveActions.AddToQueue(skeleExit);
            zombieExit = new IntroExitGameAction(zombie);
            skeleExit.Next = zombieExit;
            zombieExit.OnFinish += (GameAction a) =>
                {
                    if (!this.Cancelled)
                    {
                        ended = true;
                        level.UnloadEntity(skeleton, true);
                        level.UnloadEntity(zombie, true);
                        Conversation.Next();
                    }
                };
        }

        public override void Cancel()
        {
		    base.Cancel();
            if (skeleExit != null)
            {
                skeleExit.Cancel();
            }
            if (zombieExit != null)
            {
                zombieExit.Cancel();
            }
        }
    }
}
