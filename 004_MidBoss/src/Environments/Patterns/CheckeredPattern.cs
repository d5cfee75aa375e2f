/*
 * Picks one of two tile graphics by coordinate parity, so tiles that touch only at a corner share
 * a graphic.
 */
namespace MidBoss.Environments.Patterns
{
    public class CheckeredPattern : FillPattern
    {
        private TileGraphic first;
        private TileGraphic second;

        public CheckeredPattern(TileGraphic first, TileGraphic second)
        {
            this.first = first;
            this.second = second;
        }

        public override TileGraphic? Get(int x, int y)
        {
            // Example: (0,0) gives first and (1,0) gives second; an odd negative sum leaves
            // remainder -1, so it also gets second.
            return ((x + y) % 2 == 0) ? first : second;
        }
    }
}
