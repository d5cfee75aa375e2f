/*
 * Returns the graphic for cells on the rectangle's outer lines and null for all other cells.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Environments.Patterns
{
    public class EdgePattern : FillPattern
    {
        private TileGraphic graphic;

        private Rectangle rect;

        public EdgePattern(Rectangle rect, TileGraphic graphic)
        {
            this.graphic = graphic;
            this.rect = rect;
        }

        public override TileGraphic? Get(int x, int y)
        {
            // Right and Bottom are exclusive, so the last column is Right - 1: with X 2 and width
            // 4, columns 2 and 5 match.
            if (x == rect.X || y == rect.Y || x == rect.Right - 1 || y == rect.Bottom - 1)
                return graphic;

            return null;
        }
    }
}
