using System;
using Microsoft.Xna.Framework;
using MidBoss.Combat;

namespace MidBoss.Convo.Actions
{
    public class SkeleRunaway : ConvoAction
    {
        private MoveMobileGameAction skeleRun;
        private MoveMobileGameAction zombieRun;

        public override void Start()
        {
            base.Start();
            var player = Engine.Player.Mobile;
            var level = player.World;
            var skeleton = level.FindEntity(typeof(Entities.Special.CutsceneSkeleton)) as Entities.IMobile;
            var zombie = level.FindEntity(typeof(Entities.Special.CutsceneZombie)) as Entities.IMobile;
            Point skelePos = skeleton.Position;
            Point zombiePos = zombie.Position;
            skeleRun = new MoveMobileGameAction(skeleton, new Point(skelePos.X - 2, skelePos.Y + 2));
            var nextPart = skeleRun;
            nextPart.Next = new MoveMobileGameAction(skeleton, new Point(skelePos.X - 2, skelePos.Y + 4));
            nextPart = (MoveMobileGameAction)nextPart.Next;
            nextPart.Next = new MoveMobileGameAction(skeleton, new Point(skelePos.X, skelePos.Y + 6));
            nextPart = (MoveMobileGameAction)nextPart.Next;
            nextPart.Next = new MoveMobileGameAction(skeleton, new Point(player.X, player.Y + 7 + 3));
            Combat.ActiveActions.AddToQueue(skeleRun);

            zombieRun = new MoveMobileGameAction(zombie, new Point(zombiePos.X + 2, zombiePos.Y + 2));
            nextPart = zombieRun;
            nextPart.Next = new MoveMobileGameAction(zombie, new Point(zombiePos.X + 2, zombiePos.Y + 4));
            nextPart = (MoveMobileGameAction)nextPart.Next;
            nextPart.Next = new MoveMobileGameAction(zombie, new Point(zombiePos.X, zombiePos.Y + 6));
            nextPart = (MoveMobileGameAction)nextPart.Next;
            nextPart.Next = new MoveMobileGameAction(zombie, new Point(player.X, player.Y + 7 + 2));
            Combat.ActiveActions.AddToQueue(zombieRun);
            
            nextPart.Next.OnFinish += (GameAction a) =>
                {
                    if (!this.Cancelled)
                    {
                        ended = true;
                        Conversation.Next();
                    }
                };
        }

        public override void Cancel()
        {
		    base.Cancel();
            if (skeleRun != null)
            {
                skeleRun.Cancel();
            }
            if (zombieRun != null)
            {
                zombieRun.Cancel();
            }
            Combat.ActiveActions.Clear();
        }
    }

    public class MoveMobileGameAction : GameAction
    {
        Point destination;
        bool done;
        bool instant;
        public override bool Ended
        {
            get
            {
                return base.Ended || done;
            }
        }

        public MoveMobileGameAction(Entities.IMobile mob, Point destination, bool instant = false)
            : base(mob)
        {
            this.destination = destination;
            this.instant = instant;
        }

        public override void Start()
        {
            base.Start();
            if (instant)
            {
                Entities.StatusEffects.StatusEffect.RemoveAuras(Source);
                Source.SetPosition(destination);

                Entities.StatusEffects.StatusEffect.ProcessAuras(Source);
                done = true;
            }
            else
            {
                Source.Destination = destination;
                Source.PathToDestination();
            }
        }

        public override bool Pauses
        {
            get
            {
                return true;
            }
        }

        public override void Update(TimeSpan totalGameTime)
        {
            if (!done)
            {
                if (!Source.Moving)
                {
                    if (Source.Position == destination)
                    {
                        done = true;
                    }
                    else if (!Source.PathToDestination() || Source.World.HasBlockers(destination.X, destination.Y, 1, 1, false, true))
                    {
                        Entities.StatusEffects.StatusEffect.RemoveAuras(Source);
                        Source.SetPosition(destination);
                        Entities.StatusEffects.StatusEffect.ProcessAuras(Source);
                        done = true;
                    }
                    else
                    {
                        Source.FollowPath();

                        if (!Combat.ActiveActions.HasActiveAction)
                        {
                            Combat.ActiveActions.MakeActive(this);
                        }
                        else if (Combat.ActiveActions.ActiveAction != this &&
                            Combat.ActiveActions.ActiveAction.Next != this)
                        {
#if DEBUG
                            System.Diagnostics.Debug.Assert(false, "Set another active action for MoveMobileGameAction");
#endif
                            Combat.ActiveActions.ActiveAction.Next = this;
                        }
                    }
                }
            }
        }
    }
}
