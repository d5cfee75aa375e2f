/*
 * Finds a path between two grid points with an A* search limited by MaxSteps expansions and by a
 * square of half-width MaxDist around the start. Cells are built lazily through GetCellFunc and
 * cached per POINT, so each position maps to one Cell object, which lets Closed and the identity
 * checks compare by reference. Each of the eight moves costs 10, diagonals included, against a
 * heuristic of 10 times the Manhattan distance. Process drives the search and returns the steps
 * after Start up to End, or null when no path is found within the limits.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace MidBossClassic.Pathing
{
    public class AStar
    {
        public HeapQ<Tuple<int, Cell>> Open;
        public HashSet<Cell> Closed;
        public GetCellFuncDelegate GetCellFunc;
        public int MaxSteps;
        public int MaxDist;
        public Cell Start;
        public Cell End;
        public Dictionary<POINT, Cell> CellCache;

        public AStar(POINT start, POINT end, GetCellFuncDelegate getCellFunc, int maxSteps=100, int maxDist=16, IEnumerable<POINT> blockedCells=null)
        {
            if (blockedCells == null)
            {
                blockedCells = System.Linq.Enumerable.Empty<POINT>();
            }

            this.Open = new HeapQ<Tuple<int, Cell>>();
            this.Closed = new HashSet<Cell>();

            this.GetCellFunc = getCellFunc;

            this.MaxSteps = maxSteps;
            this.MaxDist = maxDist;

            this.CellCache = new Dictionary<POINT, Cell>();
            // Start must be set before any non-home GetCell call, because the distance check reads
            // it. Start and End are loaded as home cells, which skips that check, and before the
            // blocked list is written, so these fields keep the cells GetCellFunc returned even if
            // their positions appear in blockedCells.
            this.Start = this.GetCell(start.X, start.Y, true);
            this.End = this.GetCell(end.X, end.Y, true);

            foreach (var blockedCell in blockedCells)
            {
                this.CellCache[blockedCell] = new Cell(blockedCell.X, blockedCell.Y, false);
            }

            // setting directly in the CellCache circummvents the isReachable check if already cached
            // so we have to do it in the GetCell function. To allow pathing out of
            // a blocked cell we add an isHomeCell argument allowing to retain these cells in the cache
        }

        public int GetHeuristic(Cell cell)
        {
            // For example, cell (2,3) with End at (5,7) gives 10 * (3 + 4) = 70.
            return 10 * (Math.Abs(cell.X - this.End.X) + Math.Abs(cell.Y - this.End.Y));
        }

        public Cell GetCell(int x, int y, bool homeCell=false)
        {
            var pos = new POINT(x, y);
            // Cached entries, including null ones and preloaded blocked cells, are returned
            // without the distance check.
            if (this.CellCache.ContainsKey(pos))
            {
                return this.CellCache[pos];
            }
            Cell c;
            if (!homeCell)
            {
                // With MaxDist 16 and Start at (0,0), (16,-16) is allowed, while (17,3) gives null
                // and is not cached.
                if (Math.Abs(x - this.Start.X) > this.MaxDist || Math.Abs(y - this.Start.Y) > this.MaxDist)
                {
                    return null;
                }
                c = this.GetCellFunc(x, y, false);
            }
            else
            {
                c = this.GetCellFunc(x, y, true);
            }
            this.CellCache[pos] = c;
            return c;
        }

        public List<Cell> GetAdjacentCells(Cell cell)
        {
            var l = new List<Cell>();

            this.AddCell(cell.X + 1, cell.Y + 1, l);
            this.AddCell(cell.X, cell.Y + 1, l);
            this.AddCell(cell.X - 1, cell.Y + 1, l);

            this.AddCell(cell.X + 1, cell.Y, l);
            this.AddCell(cell.X - 1, cell.Y, l);

            this.AddCell(cell.X + 1, cell.Y - 1, l);
            this.AddCell(cell.X, cell.Y - 1, l);
            this.AddCell(cell.X - 1, cell.Y - 1, l);

            return l;
        }

        public void AddCell(int x, int y, List<Cell> l)
        {
            var cell = this.GetCell(x, y);
            if (cell != null)
            {
                l.Add(cell);
            }
        }

        public void UpdateCell(Cell adj, Cell cell)
        {
            // The cost is 10 per move whatever the direction, and F = G + H is the value paired
            // with the cell when it is pushed.
            adj.G = cell.G + 10;
            adj.H = this.GetHeuristic(adj);
            adj.Parent = cell;
            adj.F = adj.H + adj.G;
        }

        public List<POINT> TracePath()
        {
            var cell = this.End;
            var list = new List<POINT>();
            // Walks Parent links back to Start by reference and leaves Start out; if Start and End
            // are the same cached cell, the list is empty.
            while (cell != this.Start)
            {
                list.Add(new POINT(cell.X, cell.Y));
                cell = cell.Parent;
            }
            list.Reverse();
            return list;
        }

        public List<POINT> Process()
        {
            if (this.Start == null || this.End == null)
            {
                return null;
            }
            this.Open.Push(new Tuple<int, Cell>(this.Start.F, this.Start));
            // Each iteration pops one entry, so at most MaxSteps cells are expanded before the
            // search gives up with null.
            for (var i = 0; (this.Open.Count > 0 && i < this.MaxSteps); i++)
            {
                var c = this.Open.Pop();
                var cell = c.Item2;
                this.Closed.Add(cell);

                if (cell == this.End)
                {
                    return this.TracePath();
                }

                var adjs = this.GetAdjacentCells(cell);
                foreach (var adj in adjs)
                {
                    // Closed holds popped cells, so they are not updated again; unreachable
                    // neighbours are skipped.
                    if ((adj.Reachable && !this.Closed.Contains(adj)))
                    {
                        if (this.Open.Contains(new Tuple<int, Cell>(adj.F, adj)))
                        {
                            // Only a cheaper route rewires the neighbour's parent and costs.
                            if (adj.G > (cell.G + 10))
                            {
                                this.UpdateCell(adj, cell);
                            }
                        }
                        else
                        {
                            this.UpdateCell(adj, cell);
                            this.Open.Push(new Tuple<int, Cell>(adj.F, adj));
                        }
                    }
                }
            }
            return null;
        }
    }
}
