/*
 * Supplies grid cells for an A* search: each node lists candidate neighbours, prices a step, and
 * estimates the remaining cost from straight and diagonal moves. Nodes are equal by coordinates
 * alone, so a freshly created neighbour matches one already in the closed set. With no
 * IGridProvider, every surrounding cell not yet closed is a neighbour. Heuristic is set only by
 * CalculateHeuristic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Integration;
namespace Galsavel.Framework.AI.AStar
{
    public interface IGridProvider
    {
        bool OutOfBounds(GridNode node);
        bool Traversable(GridNode node);
        bool Reachable(GridNode node, Pnt from);
    }

    /// <summary>
    /// A cell of a grid searched by <see cref="AStar"/>: its neighbours are the eight cells around it that the
    /// grid holds, can be reached from it and can be walked on (the goal always can).
    /// </summary>
    public class GridNode : IPathNode
    {
        private int x, y;
        private IGridProvider grid;

        public GridNode(int x, int y)
            : this(x, y, null)
        {
        }

        public GridNode(int x, int y, IGridProvider grid)
        {
            this.x = x;
            this.y = y;
            this.grid = grid;
        }

        /// <summary>
        /// Overriding this lets a subclass make its own node type for neighbours; the grid
        /// reference is passed on to each new node.
        /// </summary>
        protected virtual GridNode CreateNode(int x, int y)
        {
            return new GridNode(x, y, grid);
        }

        public HashSet<IPathNode> GetNeighbors(HashSet<IPathNode> closed, IPathNode dest)
        {
            var neighbors = new HashSet<IPathNode>();
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                        continue;
                    GridNode node = CreateNode(x + dx, y + dy);
                    if (closed.Contains(node))
                        continue;
                    // The goal skips only the Traversable test; it must still be in bounds and
                    // reachable from this cell.
                    if (grid != null && (grid.OutOfBounds(node) || !grid.Reachable(node, new Pnt(x, y)) ||
                        (!node.Equals(dest) && !grid.Traversable(node))))
                        continue;
                    neighbors.Add(node);
                }
            }
            return neighbors;
        }

        public int CostToMoveTo(IPathNode node)
        {
            var other = (GridNode)node;
            // Any move that changes both coordinates counts as diagonal: (2,3) to (3,4) costs 14
            // and (2,3) to (2,4) costs 10 with the default costs.
            return other.x != x && other.y != y ? DiagonalCost : StraightCost;
        }

        public void CalculateHeuristic(IPathNode goal)
        {
            var other = (GridNode)goal;
            int dx = Math.Abs(other.x - x);
            int dy = Math.Abs(other.y - y);
            // Straight steps cover the difference and diagonal steps cover the overlap: for dx=3
            // and dy=1 with the default costs, this is 10*2 + 14*1 = 34.
            Heuristic = StraightCost * Math.Abs(dx - dy) + DiagonalCost * Math.Min(dx, dy);
        }

        public override bool Equals(object obj)
        {
            var other = obj as GridNode;
            return other != null && other.x == x && other.y == y;
        }

        public override int GetHashCode()
        {
            return (x * 397) ^ y;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }

        public IPathNode Parent { get; set; }
        public int PathLength { get; set; }
        public int Heuristic { get; private set; }
        public int EstimatedLength { get; set; }

        public virtual int StraightCost { get { return 10; } }
        public virtual int DiagonalCost { get { return 14; } }
    }
}
