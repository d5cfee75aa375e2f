using System;
using Microsoft.Xna.Framework;
using MidBoss.Combat;

namespace MidBoss.Convo.Actions
{
    public class IntroEnterGameAction : GameAction
    {
        Point target;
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

        public IntroEnterGameAction(Entities.IMobile mobile, Point target)
            : base(mobile)
        {
            this.target = target;
        }

        public override void Start()
        {
            base.Start();
            Source.Destination = target;
        }

        public override void Update(TimeSpan totalGameTime)
        {
            if (!done)
            {
                if (!Source.Moving)
                {
                    if (Source.Position == target)
                    {
                        Source.Direction = Direction.DownRight;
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
                            System.Diagnostics.Debug.Assert(false, "Set another active action for IntroEnterGameAction");
#endif
                            Combat.ActiveActions.ActiveAction.Next = this;
                        }
                    }
                }
            }
        }
    }
    public class IntroEnter : ConvoAction
    {
        IntroEnterGameAction skeleEnter;
        IntroEnterGameAction zombieEnter;
        Point skeleStart;
        Point zombieStart;

        public override void Start()
        {
            base.Start();
            var player = Engine.Player.Mobile;
            var level = player.World;
            var skeleton = level.FindEntity(typeof(Entities.Special.CutsceneSkeleton)) as Entities.IMobile;
            var zombie = level.FindEntity(typeof(Entities.Special.CutsceneZombie)) as Entities.IMobile;
            skeleStart = skeleton.Position;
            zombieStart = zombie.Position;
            skeleEnter = new IntroEnterGameAction(skeleton, new Point(player.X - 3, player.Y - 1));
            Combat.ActiveActions.AddToQueue(skeleEnter);
            zombieEnter = new IntroEnterGameAction(zombie, new Point(player.X - 3, player.Y + 1));
            skeleEnter.Next = zombieEnter;
            zombieEnter.OnFinish += (GameAction a) =>
                {
                    if (!this.Cancelled)
                    {
                        skeleton.Destination = zombieStart;
                        zombie.Destination = skeleStart;
                        ended = true;
                        Conversation.Next();
                    }
                };
        }

        public override void Cancel()
        {
		    base.Cancel();
            if (skeleEnter != null)
            {
                skeleEnter.Cancel();
            }
            if (zombieEnter != null)
            {
                zombieEnter.Cancel();
            }
        }
    }
}
