/*
 * Adapts the Level to the A* library as its grid provider. GetPath builds start and goal
 * CustomNodes that both carry the start point as origin plus the search flags, and CreateNode
 * passes these to every expanded neighbour. OutOfBounds and Traversable read the flags back from
 * each node to limit the search range, hide unexplored tiles from player searches, block cutscene
 * trigger tiles and choose the blocker check. Reachable defers to the level.
 */
using System.Collections.Generic;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.Integration;
using System;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    public class PathFinder : IGridProvider
    {
        private Level parent;

        public PathFinder(Level parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// maxPasses is passed straight to AStar.Run. The goal node also takes from as its origin,
        /// so range limits are measured from the start point.
        /// </summary>
        public Stack<IPathNode> GetPath(Point from, Point to, bool ignoreCutsceneTriggers, int maxPasses = 0, bool isPlayer = false, bool ignorePathfindRange = false)
        {
            var astar = new AStar(
                            new CustomNode(from, from.X,
                                                 from.Y,
                                                 ignoreCutsceneTriggers,
                                                 isPlayer,
                                                 ignorePathfindRange,
                                                 this),
                            new CustomNode(from, to.X,
                                                 to.Y,
                                                 ignoreCutsceneTriggers,
                                                 isPlayer,
                                                 ignorePathfindRange,
                                                 this));

            return astar.Run(maxPasses);
        }

        /// <summary>
        /// The level bounds are always computed but are returned only when the node-specific checks
        /// pass. Example: with a range of 10 and origin (0,0), a node at (11,3) is out of bounds
        /// unless IgnorePathfindRange is set. Player searches also treat unexplored tiles as out of
        /// bounds.
        /// </summary>
        public bool OutOfBounds(GridNode node)
        {
            var customNode = node as CustomNode;
            var baseCheck = parent.OutOfBounds(node.X, node.Y);

            if (customNode != null)
            {
                if (!customNode.IgnorePathfindRange && (Math.Abs(customNode.Origin.X - customNode.X) > Engine.PathFindRange ||
                                                        Math.Abs(customNode.Origin.Y - customNode.Y) > Engine.PathFindRange))
                {
                    return true;
                }

                if (customNode.IsPlayer)
                {
                    if(!parent[node.X, node.Y].Explored)
                    {
                        return true;
                    }
                }
            }

            return baseCheck;
        }

        /// <summary>
        /// A node that is not a CustomNode defaults to ignoring cutscene triggers and to the
        /// non-player blocker check. The tile must be walkable and free of blockers in a 1 by 1
        /// area; the player and non-player checks differ only in the first flag passed to
        /// HasBlockers.
        /// </summary>
        public bool Traversable(GridNode node)
        {
            var playerCheck = false;
            var ignoreCutsceneTriggers = true;
            var customNode = node as CustomNode;
            if (customNode != null)
            {
                playerCheck = customNode.IsPlayer;
                ignoreCutsceneTriggers = customNode.IgnoreCutsceneTriggers;
            }

            if (!ignoreCutsceneTriggers)
            {
                var tile = parent[node.X, node.Y];

                if (tile.HasCutsceneTriggers)
                {
                    return false;
                }
            }

            if (playerCheck)
            {
                return !parent.HasBlockers(node.X, node.Y, 1, 1, true, true, true) && parent[node.X, node.Y].IsWalkable;
            }

            return !parent.HasBlockers(node.X, node.Y, 1, 1, false, true, true) && parent[node.X, node.Y].IsWalkable;
        }
        

        public bool Reachable(GridNode node, Pnt from)
        {
            return this.parent.Reachable(node.X, node.Y, from);
        }
    }

    public class CustomNode : GridNode
    {
        IGridProvider grid;
        Point origin;
        bool isPlayer;
        bool ignoreCutsceneTriggers;
        bool ignorePathfindRange;

        public CustomNode(Point origin, int x, int y, bool ignoreCutsceneTriggers, bool isPlayer, bool ignorePathfindRange, IGridProvider grid)
            : base(x, y, grid)
        {
            this.grid = grid;
            this.isPlayer = isPlayer;
            this.origin = origin;
            this.ignoreCutsceneTriggers = ignoreCutsceneTriggers;
            this.ignorePathfindRange = ignorePathfindRange;
        }

        /// <summary>
        /// Copies origin and flags so each neighbour applies the same range and filter rules as the
        /// start node.
        /// </summary>
        protected override GridNode CreateNode(int x, int y)
        {
            return new CustomNode(this.origin, x, y, this.ignoreCutsceneTriggers, isPlayer, ignorePathfindRange, grid);
        }
        /// <summary>
        /// Straight and diagonal steps both cost 10, so a diagonal step is as cheap as an
        /// orthogonal one.
        /// </summary>
        public override int StraightCost
        {
            get { return 10; }
        }

        public override int DiagonalCost
        {
            get { return 10; }
        }

        public Point Origin
        {
            get { return origin; }
        }

        public bool IsPlayer
        {
            get { return isPlayer; }
        }

        public bool IgnoreCutsceneTriggers
        {
            get { return ignoreCutsceneTriggers; }
        }

        public bool IgnorePathfindRange
        {
            get { return ignorePathfindRange; }
        }
    }
}
