using System;
using Galsavel.Framework.Time;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Environments;

namespace MidBoss.Convo.Actions
{
    public class MovePlayerAction : GameAction
    {
        Point destination;
        bool done;

        public Direction? Facing { get; set; }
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

        public MovePlayerAction(Point destination) : base(Engine.Player.Mobile)
        {
            this.destination = destination;
        }

        public override void Start()
        {
            base.Start();
            Source.Destination = destination;
            Source.PathToDestination();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update(TimeSpan totalGameTime)
        {
            if (!done)
            {
                if (!Source.Moving)
                {
                    if (Source.Position == destination)
                    {
                        if (Facing != null)
                            Source.Direction = Direction.UpRight;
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
                            System.Diagnostics.Debug.Assert(false, "Set another active action for MovePlayerAction");
#endif
                            Combat.ActiveActions.ActiveAction.Next = this;
                        }
                    }
                }
            }
        }
    }
    public class MovePlayer : ConvoAction
    {
        public int DestX { get; set; }
        public int DestY { get; set; }
        public double FadeTime { get; set; }
        public Direction Facing { get; set; }

        MovePlayerAction action;

        public override void Start()
        {
            base.Start();
            Entities.IMobile player = Engine.Player.Mobile;
            var level = player.World;

            action = new MovePlayerAction(new Point(DestX, DestY));
            action.Facing = Facing;
            Combat.ActiveActions.AddToQueue(action);
            
            if (FadeTime > 0)
            {
                Engine.Renderer.FadeColor = Color.Black;
                Galsavel.Framework.Xna.Timing.Add(new Galsavel.Framework.Time.Duration(TimeSpan.FromSeconds(FadeTime), null, null,
                    delegate(Duration dur) { Engine.Renderer.Fade = dur.Modifier; },
                    delegate(Duration dur) { Engine.Renderer.Fade = 1; }));
            }
            action.OnFinish += (GameAction a) =>
                {
                    if (!this.Cancelled)
                    {
                        player.Destination = null;
                        ended = true;
                        Conversation.Next();
                    }
                };
        }
    }

    public class CorridorMarchAction : GameAction
    {
        bool done;
        Point destination;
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

        public CorridorMarchAction(Point destination)
            : base(Engine.Player.Mobile)
        {
            this.destination = destination;
        }

        public override void Start()
        {
            base.Start();
            Source.Destination = destination;
            Source.PathToDestination();
        }

        public override void Update(TimeSpan totalGameTime)
        {
            if (!done)
            {
                if (!Source.Moving)
                {
                    TurnOnLights(Source, (Entities.IEntity ent, Point pos) =>
                    {
                        return ent.Y <= pos.Y;
                    });
                    if (Source.Position == destination)
                    {
                        Source.Direction = Direction.UpRight;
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
                            System.Diagnostics.Debug.Assert(false, "Set another active action for CorridorMarchAction");
#endif
                            Combat.ActiveActions.ActiveAction.Next = this;
                        }
                    }
                }
            }
        }

        public static void TurnOnLights(Entities.IEntity source, Func<Entities.IEntity, Point, bool> predicate)
        {
            bool turnedOn = false;
            foreach (Entities.LichLevelCandlestick candle in source.World.FindEntities(typeof(Entities.LichLevelCandlestick)))
            {
                if (candle.IsTurnedOff && predicate(source, candle.Position))
                {
                    turnedOn = true;
                    candle.IsTurnedOff = false;
                }
            }
            if (turnedOn)
            {
                Galsavel.Framework.Xna.Audio.Sound sound = Resources.GetSound("sound_ignite");
                if (sound != null)
                {
                    sound.Play();
                }
            }
        }
    }
    public class CorridorMarch : ConvoAction
    {
        public int DestX { get; set; }
        public int DestY { get; set; }

        CorridorMarchAction action;

        public override void Start()
        {
            base.Start();
            Entities.IMobile player = Engine.Player.Mobile;
            var level = player.World;

            action = new CorridorMarchAction(new Point(DestX, DestY));

            Combat.ActiveActions.AddToQueue(action);
            
            action.OnFinish += (GameAction a) =>
                {
                    if (!this.Cancelled)
                    {
                        player.Destination = null;
                        ended = true;
                        Conversation.Next();
                    }
                };
        }
    }
}
