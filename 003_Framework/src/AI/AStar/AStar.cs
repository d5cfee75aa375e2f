/*
 * Finds a path between two IPathNode objects with A*. Each pass takes the open node with the
 * lowest EstimatedLength, moves it to the closed set and relaxes its neighbours. Parent,
 * PathLength and EstimatedLength are stored on the nodes themselves. Run returns a stack whose top
 * is the first step after the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galsavel.Framework.AI.AStar
{
    public class AStar
    {
        private IPathNode start;
        private IPathNode goal;

        public AStar(IPathNode from, IPathNode to)
        {
            start = from;
            goal = to;
        }

        public Stack<IPathNode> Run(int maxPasses = 0)
        {
            Stack<IPathNode> path = new Stack<IPathNode>();
            HashSet<IPathNode> open = new HashSet<IPathNode>();
            HashSet<IPathNode> closed = new HashSet<IPathNode>();

            open.Add(start);

            IPathNode cur = null;
            int pass;
            // A maxPasses of 0 means no pass limit.
            for (pass = 0; open.Count > 0 && (maxPasses == 0 || pass < maxPasses); ++pass)
            {
                cur = null;
                foreach (IPathNode n in open)
                {
                    if (cur == null || n.EstimatedLength < cur.EstimatedLength)
                        cur = n;
                }
                // The goal is accepted once it is the cheapest open node, before it is closed.
                if (cur.Equals(goal)) break;

                open.Remove(cur);
                closed.Add(cur);

                HashSet<IPathNode> neighbors = cur.GetNeighbors(closed, goal);
                foreach (IPathNode n in neighbors)
                {
                    int baseDistance = cur.CostToMoveTo(n);                    
                    // open.Add is true for a node not yet open, so new nodes always get their
                    // values; nodes already open are updated only when this route is shorter.
                    if (open.Add(n) || cur.PathLength + baseDistance < n.PathLength)
                    {
                        n.Parent = cur;
                        n.PathLength = cur.PathLength + baseDistance;

                        n.CalculateHeuristic(goal);
                        n.EstimatedLength = n.PathLength + n.Heuristic;                       
                    }
                }  
            }

            // Hitting the pass limit gives an empty path, whatever progress was made.
            if (maxPasses > 0 && pass >= maxPasses)
                return path;

            // Open is non-empty here only after the break, so cur is the goal; walking Parent back
            // to start pushes each node but start, and if start equals goal the path stays empty.
            if (open.Count > 0)
                for (; cur != start; cur = cur.Parent)
                    path.Push(cur);

            return path;
        }

        public IPathNode From { get { return start; } }
        public IPathNode To { get { return goal; } }
    }
}
