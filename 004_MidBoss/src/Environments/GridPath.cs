using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    /// <summary>
    /// One room cell of a level's grid, with the sides through which it is joined to its neighbours.
    /// </summary>
    public class GridCell
    {
        private int x, y;
        private List<CellConnection> connections;

        public GridCell(int x, int y, List<CellConnection> connections = null)
        {
            this.x = x;
            this.y = y;
            this.connections = connections ?? new List<CellConnection>();
        }

        /// <summary>
        /// Joins this cell to its neighbour on the given side.
        /// </summary>
        public void Connect(CellConnection side)
        {
            if (!connections.Contains(side))
                connections.Add(side);
        }

        /// <summary>
        /// Records that this cell was joined from a neighbour moving in the given direction,
        /// so it is open on the opposite side.
        /// </summary>
        public void ConnectedFrom(CellConnection direction)
        {
            Connect(GridPath.Opposite(direction));
        }

        public Point Neighbor(CellConnection side)
        {
            return new Point(x + GridPath.DeltaX(side), y + GridPath.DeltaY(side));
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public List<CellConnection> Connections { get { return connections; } }
    }

    /// <summary>
    /// The layout of a level's rooms: a grid of cells joined into one connected whole,
    /// from the cell with the way in to the cell with the way on.
    /// </summary>
    public class GridPath
    {
        private static readonly CellConnection[] sides =
        {
            CellConnection.North, CellConnection.East, CellConnection.South, CellConnection.West
        };

        private GridCell[,] grid;

        public GridPath(GridCell[,] grid, GridCell from, GridCell to)
        {
            this.grid = grid;
            From = from;
            To = to;
        }

        public GridCell[,] Grid { get { return grid; } }
        public GridCell From { get; set; }
        public GridCell To { get; set; }
        public int Width { get { return grid.GetLength(0); } }
        public int Height { get { return grid.GetLength(1); } }

        public static CellConnection Opposite(CellConnection side)
        {
            switch (side)
            {
                case CellConnection.North: return CellConnection.South;
                case CellConnection.South: return CellConnection.North;
                case CellConnection.East: return CellConnection.West;
                default: return CellConnection.East;
            }
        }

        public static int DeltaX(CellConnection side)
        {
            return side == CellConnection.East ? 1 : side == CellConnection.West ? -1 : 0;
        }

        public static int DeltaY(CellConnection side)
        {
            return side == CellConnection.South ? 1 : side == CellConnection.North ? -1 : 0;
        }

        public bool Contains(Point p)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;
        }

        /// <summary>
        /// Joins two neighbouring cells on both sides.
        /// </summary>
        public void Join(GridCell cell, CellConnection side)
        {
            Point n = cell.Neighbor(side);
            cell.Connect(side);
            grid[n.X, n.Y].ConnectedFrom(side);
        }

        /// <summary>
        /// Adds joins between neighbouring cells that are not yet joined, making loops in the layout.
        /// </summary>
        /// <param name="count">How many joins to add at most.</param>
        /// <param name="random">The random source.</param>
        /// <param name="excludeEnds">True to leave the first and last cell with the joins they have.</param>
        public int AddRandomConnections(int count, Random random, bool excludeEnds)
        {
            var candidates = new List<Tuple<GridCell, CellConnection>>();
            foreach (GridCell cell in grid)
            {
                if (excludeEnds && (cell == From || cell == To))
                    continue;
                foreach (CellConnection side in new[] { CellConnection.East, CellConnection.South })
                {
                    Point n = cell.Neighbor(side);
                    if (!Contains(n) || cell.Connections.Contains(side))
                        continue;
                    GridCell other = grid[n.X, n.Y];
                    if (excludeEnds && (other == From || other == To))
                        continue;
                    candidates.Add(Tuple.Create(cell, side));
                }
            }
            int added = 0;
            while (added < count && candidates.Count > 0)
            {
                int i = random.Next(candidates.Count);
                Join(candidates[i].Item1, candidates[i].Item2);
                candidates.RemoveAt(i);
                added++;
            }
            return added;
        }

        /// <summary>
        /// The number of joins to cross from one cell to every other, -1 where a cell can't be reached.
        /// </summary>
        public int[,] Distances(GridCell start)
        {
            var dist = new int[Width, Height];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    dist[x, y] = -1;
            var queue = new Queue<GridCell>();
            dist[start.X, start.Y] = 0;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                GridCell cell = queue.Dequeue();
                foreach (CellConnection side in cell.Connections)
                {
                    Point n = cell.Neighbor(side);
                    if (!Contains(n) || dist[n.X, n.Y] >= 0)
                        continue;
                    GridCell other = grid[n.X, n.Y];
                    if (!other.Connections.Contains(Opposite(side)))
                        continue;
                    dist[n.X, n.Y] = dist[cell.X, cell.Y] + 1;
                    queue.Enqueue(other);
                }
            }
            return dist;
        }

        internal static IEnumerable<CellConnection> Sides { get { return sides; } }
    }

    /// <summary>
    /// Lays out a level's room grid: a random maze over all cells (every cell reachable),
    /// starting at the given cell or a random one and ending at the cell farthest from it.
    /// </summary>
    public static class GridPather
    {
        public static GridPath GetPath(int width, int height, int seed, Point? from = null)
        {
            var random = new MersenneTwister(seed);
            var grid = new GridCell[width, height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    grid[x, y] = new GridCell(x, y);
            var path = new GridPath(grid, null, null);

            Point start = from ?? new Point(random.Next(width), random.Next(height));
            start = new Point(Math.Max(0, Math.Min(width - 1, start.X)), Math.Max(0, Math.Min(height - 1, start.Y)));

            // Growing tree, newest cell first: a random depth-first maze.
            var visited = new bool[width, height];
            var stack = new List<GridCell> { grid[start.X, start.Y] };
            visited[start.X, start.Y] = true;
            while (stack.Count > 0)
            {
                GridCell cell = stack[stack.Count - 1];
                var open = GridPath.Sides.Where(s =>
                {
                    Point n = cell.Neighbor(s);
                    return path.Contains(n) && !visited[n.X, n.Y];
                }).ToList();
                if (open.Count == 0)
                {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                CellConnection side = open[random.Next(open.Count)];
                Point next = cell.Neighbor(side);
                path.Join(cell, side);
                visited[next.X, next.Y] = true;
                stack.Add(grid[next.X, next.Y]);
            }

            path.From = grid[start.X, start.Y];
            int[,] dist = path.Distances(path.From);
            GridCell to = path.From;
            foreach (GridCell cell in grid)
            {
                if (dist[cell.X, cell.Y] > dist[to.X, to.Y])
                    to = cell;
            }
            path.To = to;
            return path;
        }
    }
}
