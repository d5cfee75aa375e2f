/*
 * A search node for AStar: Reachable is fixed at construction, while G, H, F and Parent stay zero
 * or null until UpdateCell sets them.
 */
namespace MidBossClassic.Pathing
{
    public class Cell
    {
        public bool Reachable;
        public int X;
        public int Y;
        public Cell Parent;
        public int G;
        public int H;
        public int F;

        public Cell(int x, int y, bool reachable)
        {
            this.Reachable = reachable;
            this.X = x;
            this.Y = y;
        }
    }
}
