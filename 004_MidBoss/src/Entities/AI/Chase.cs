/*
 * Moves the owning mobile toward its target. The first child copies the target's position into
 * Destination while aggro and line of sight hold, the second computes or clears a path to that
 * Destination, and the third walks the path. The three actions share the mobile's Destination and
 * path state, so the path follows whatever Destination was last set. When ChaseRange is positive
 * and the target is alive, in range and visible, the mobile stops advancing and only now and then
 * sidesteps to a nearby cell.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Galsavel.Framework.AI;

namespace MidBoss.Entities.AI
{
    public class Chase : SelectorPriority
    {
        #region Variables

        public const double JukeChance = 0.2;

        /// <summary>
        /// Reused scratch list, cleared before each roll so cells from an earlier tick are never
        /// picked.
        /// </summary>
        private List<Point> jukeCandidates = new List<Point>();

        #endregion

        #region Constructors
        /// <summary>
        /// Zero, the default, turns off the sidestep branch in FollowPath, so the mobile always
        /// follows its path.
        /// </summary>
        public int ChaseRange;

        public Chase(int chaseRange = 0)
        {
            ChaseRange = chaseRange;
            Mode = PrioritySelectorMode.First;

            // Stop if the mobile is not aggro'ed or has no LOS
            var check = new SelectorConcurrent();
            check.Add(new ConditionAggro(false));
            check.Add(new ConditionLineOfSight(false, false));
            check.Add(new ActionSimple(SetDestination));
            Add(check);
            
            Add(new ActionSimple(CalculatePath));
            Add(new ActionSimple(FollowPath));
        }
	
        #endregion
	
        #region Methods
	
        private NodeState SetDestination()
        {
            if (Mobile != null && Mobile.Target != null)
                Mobile.Destination = Mobile.Target.Position;
            // Returns Failure even after setting Destination, so this child never reports success
            // itself.
            return NodeState.Failure;
        }
	
        private NodeState CalculatePath()
        {
            if (Mobile != null && Mobile.Destination != null)
            {
                // Reaching the destination clears it, so no path is requested to the cell the
                // mobile already stands on.
                if (Mobile.Position == Mobile.Destination.Value)
                    Mobile.Destination = null;
                else
                    Mobile.PathToDestination(false);
            }

            return NodeState.Failure;
        }
	
        private NodeState FollowPath()
        {
            if (Mobile != null && Mobile.HasPath)
            {
                if (ChaseRange > 0 && Mobile.Target != null && !Mobile.Target.IsDead && Entity.InRange(Mobile.Position, Mobile.Target.Position, ChaseRange) && Mobile.World != null && Mobile.World.LineOfSight(Mobile.Position, Mobile.Target.Position, false, true))
                {
                    // With JukeChance 0.2, about one tick in five the mobile tries a sidestep;
                    // otherwise it returns Failure and stays put.
                    if (Mobile.Random.NextDouble() < JukeChance)
                    {
                        jukeCandidates.Clear();
                        // Offsets -1 to 1 on both axes, minus (0,0), give the eight neighbouring
                        // cells, each kept only if reachable, within ChaseRange of the target and
                        // still in line of sight.
                        for (int x = -1; x < 2; x++)
                        {
                            for (int y = -1; y < 2; y++)
                            {
                                if (x != 0 || y != 0)
                                {
                                    Point target = new Point(Mobile.X + x, Mobile.Y + y);
                                    
                                    if (Mobile.CanMoveTo(target, true, false) && Entity.InRange(target, Mobile.Target.Position, ChaseRange) && Mobile.World.LineOfSight(target, Mobile.Target.Position, false, true))
                                        jukeCandidates.Add(target);
                                }
                            }
                        }
                        if (jukeCandidates.Count > 0)
                        {
                            Point jukeTarget = jukeCandidates[Mobile.Random.Next(jukeCandidates.Count)];
                            Direction direction = Entity.GetDirection(Mobile.Position, jukeTarget);
                            Mobile.Move(direction);
                            return NodeState.Success;
                        }
                    }
                    return NodeState.Failure;
                }
                else
                {
                    Mobile.FollowPath();
                    return NodeState.Success;
                }
            }
            return NodeState.Failure;
        }

        #endregion
	
        #region Properties

        private IMobile Mobile
        {
            get { return Owner as IMobile; }
        }
	
        #endregion
    }
}
