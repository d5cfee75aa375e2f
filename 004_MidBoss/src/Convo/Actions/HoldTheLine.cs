/*
 * Lines mobs up facing the player during a conversation. Mobs standing in Area, except those on
 * the leader's tile, the player and minions, are matched to random free tiles of a 9 by 3 block
 * whose top row is centered on X. Each mob then walks to its tile in turn through a chain of
 * MoveMobileGameActions, or is placed there at once when moving instantly. The action ends when
 * the last move finishes, and Finish snaps every mob to its tile if called before then.
 */
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Convo;
using MidBoss.Entities;
using MidBoss.GameModes;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Random;
using MidBoss.Entities.StatusEffects;
using MidBoss.Environments;

namespace MidBoss.Convo.Actions
{
    /// <summary>
    /// A conversation action that moves mobs into a line facing the player.
    /// </summary>
    public class HoldTheLine : ConvoAction
    {
        /// <summary>
        /// This is the head of the move chain and the only action queued; the rest follow through
        /// Next.
        /// </summary>
        private MoveMobileGameAction firstAction;
        /// <summary>
        /// Each entry holds a mob, its destination tile and whether a path there was found.
        /// </summary>
        private List<Tuple<IMobile, Point, bool>> dests;
        public HoldTheLine() : base()
        {

        }

        public override void Start()
        {
            base.Start();
            // Start always walks the mobs; placing them at once needs a direct call to
            // Start(true).
            this.Start(false);
        }

        public void Finish()
        {
            // dests is filled by Start(bool), so Finish must follow it; once the chain has ended
            // the mobs are already in place.
            if (this.ended)
            {
                return;
            }
            foreach (var dest in this.dests)
            {
                var mob = dest.Item1;
                var destPt = dest.Item2;
                // Auras are removed before the position changes and processed again once the mob
                // stands on its tile facing the player.
                StatusEffect.RemoveAuras(mob);
                mob.CancelAnimation();
                mob.SetPosition(destPt);
                mob.Target = Engine.Player.Mobile;
                mob.Direction = MidBoss.Entities.Entity.GetDirection(mob.Position, Engine.Player.Mobile.Position);
                StatusEffect.ProcessAuras(mob);
            }
        }

        public virtual void Start(bool moveInstant)
        {
            // SceneIndex 0 picks the warlock leader, and any other value picks the megataur.
            var party = Conversation.Game.FindCharacterEntity(this.SceneIndex == 0 ? Characters.HTLWarlock : Characters.HTLMegataur) as IMobile;

            // The block covers columns X-4 to X+4 and rows Y to Y+2, so X=10, Y=5 gives columns
            // 6..14 and rows 5..7.
            Rectangle area = new Rectangle(X - 4, Y, 9, 3);
            var mobs = GetMobs(Area, LeaderPos);
            var destinations = GetDestinations(mobs, area);
            dests = GetDestinations(mobs, destinations);
            this.firstAction = null;
            MoveMobileGameAction last = null;
            // MoveDuration is engine-wide, and nothing here restores it afterwards.
            Engine.MoveDuration = TimeSpan.FromSeconds(0.1);
            party.Target = Engine.Player.Mobile;

            if (moveInstant)
            {
                ended = true;
                for (int i = 0; i < dests.Count; i++)
                {
                    var dest = dests[i];
                    var mob = dest.Item1;
                    var destPt = dest.Item2;
                    StatusEffect.RemoveAuras(mob);
                    mob.SetPosition(destPt);
                    mob.Target = Engine.Player.Mobile;
                    mob.Direction = MidBoss.Entities.Entity.GetDirection(mob.Position, Engine.Player.Mobile.Position);
                    StatusEffect.ProcessAuras(mob);
                }
                return;
            }

            for (int i = 0; i < dests.Count; i++) {
                var dest = dests[i];
                var mob = dest.Item1;
                Point pt = dest.Item2;
                bool immediate = dest.Item3;
                // The path-found flag is passed negated as the third argument.
                var currAction = new MoveMobileGameAction(mob, pt, !immediate);
                currAction.OnFinish += a =>
                {
                    var asMob = (a as MoveMobileGameAction).Source;
                    asMob.Target = Engine.Player.Mobile;
                    asMob.Direction = MidBoss.Entities.Entity.GetDirection(asMob.Position, Engine.Player.Mobile.Position);
                };
                // The first move becomes the head, and each later one is marked _IsNext and linked
                // from the previous move's Next.
                if (last == null) this.firstAction = last = currAction;
                else
                {
                    currAction._IsNext = true;
                    last.Next = currAction;
                    last = currAction;
                }
            }
            // With no mobs in the area there are no moves, so the action ends without queuing
            // anything.
            if (this.firstAction == null)
            {
                this.ended = true;
                return;
            }
            // Only the last move's finish sets ended, so Ended stays false until the whole chain
            // has run.
            last.OnFinish += a => this.ended = true;
            ActiveActions.AddToQueue(this.firstAction);
        }

        /// <summary>
        /// Greedily gives each destination, in order, to the first remaining mob that can path to
        /// it; if none can, the first remaining mob takes it with the flag false. For example, with
        /// mobs A, B and C, if A cannot reach the first tile but B can, B gets it, and A and C are
        /// tried for the next.
        /// </summary>
        public static List<Tuple<IMobile, Point, bool>> GetDestinations(List<IMobile> mobs, List<Point> destinations)
        {
            // Both lists must be the same length, and the other GetDestinations returns exactly
            // one tile per mob.
            if (mobs.Count != destinations.Count)
            {
                throw new Exception("Hold the line mob and destination counts were not equal");
            }

            // Remember the positions of all mobs since chosen mobs are moved out of the way while pathing to destinations.
            var notDone = new List<IMobile>(mobs);
            var positions = new Dictionary<IMobile, Point>();
            foreach (var mob in mobs)
            {
                positions[mob] = mob.Position;
            }

            var best = new List<Tuple<IMobile, Point, bool>>();
            for (int i = 0; i < destinations.Count; i++)
            {
                int closestIdx = -1;
                for (int j = 0; j < notDone.Count; j++)
                {
                    var mob = notDone[j];
                    mob.Destination = destinations[i];
                    if (mob.PathToDestination(true))
                    {
                        closestIdx = j;
                        break;
                    }
                    else
                    {
                        mob.Destination = null;
                        mob.PathToDestination(true);// Update path information
                    }
                }
                bool immediate;
                if (closestIdx >= 0) immediate = true;
                else
                {
                    immediate = false;
                    closestIdx = 0;
                }
                var info = new Tuple<IMobile, Point, bool>(notDone[closestIdx], destinations[i], immediate);
                best.Add(info);
                // The chosen mob is parked at Point.Zero so it no longer blocks the paths tested
                // for the remaining mobs.
                notDone[closestIdx].SetPosition(Point.Zero);
                notDone.RemoveAt(closestIdx);
            }

            // Restore positions and recalculate cached paths
            foreach (var pair in positions)
            {
                pair.Key.SetPosition(pair.Value);
                pair.Key.Destination = null;
                pair.Key.PathToDestination(true); // Update path information
            }

            return best;
        }

        /// <summary>
        /// Sorting by X then Y sets the order in which GetDestinations tries the mobs, so mobs
        /// further left get first pick.
        /// </summary>
        public static List<IMobile> GetMobs(Rectangle area, Point leaderPos)
        {
            return Engine.Player.Mobile.World
                .GetMobiles(area.X, area.Y, area.Width, area.Height, false, true, false)
                .Where(m => m.Position != leaderPos && !m.IsPlayer && !m.IsMinion)
                .OrderBy(m => m.X)
                .ThenBy(m => m.Y)
                .ToList();
        }

        public static List<Point> GetDestinations(List<IMobile> mobs, Rectangle area)
        {
            List<Point> destinations = new List<Point>();
            var level = Engine.Player.Mobile.World;
            for (int y = area.Y; y < area.Bottom; y++)
            {
                for (int x = area.X; x < area.Right; x++)
                {
                    if (level[x, y].IsWalkable && !level.HasBlockers(x, y, 1, 1, false))
                    {
                        destinations.Add(new Point(x, y));
                    }
                }
            }

            // This throws when the block has fewer walkable, unblocked tiles than there are mobs.
            if (destinations.Count < mobs.Count)
            {
                throw new Exception("Not enough destinations available for Hold The Line!");
            }

            // The seed mixes the game seed with the block's bounds, so the same game and block
            // always give the same tile choice.
            var random = new MersenneTwister(Engine.Seed ^ area.X ^ area.Y ^ area.Width ^ area.Height);
            var allDestinations = new List<Point>();
            for (int i = 0; i < mobs.Count; i++)
            {
                int idx = random.Next(destinations.Count);
                allDestinations.Add(destinations[idx]);
                destinations.RemoveAt(idx);
            }
            // Sorting by Y fills the top row first, and because OrderBy is stable, tiles in the
            // same row keep their random order.
            var toReturn = allDestinations.OrderBy(p => p.Y).ToList();

            return toReturn;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int AreaX { get; set; }
        public int AreaY { get; set; }
        public int AreaWidth { get; set; }
        public int AreaHeight { get; set; }
        /// <summary>
        /// SceneIndex picks the leader, AreaX to AreaHeight bound the search for mobs, and X and Y
        /// give the leader's tile and anchor the line.
        /// </summary>
        public int SceneIndex { get; set; }

        private Rectangle Area { get { return new Rectangle(this.AreaX, this.AreaY, this.AreaWidth, this.AreaHeight); } }
        private Point LeaderPos { get { return new Point(this.X, this.Y); } }
    }
}
