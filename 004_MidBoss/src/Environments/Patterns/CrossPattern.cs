/*
 * Returns the graphic on a cross inside the rectangle and null elsewhere, including for empty
 * rectangles.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Environments.Patterns
{
    public class CrossPattern : FillPattern
    {
        TileGraphic graphic;
        Rectangle rect;
        bool diagonal;

        public CrossPattern(Rectangle rect, TileGraphic graphic, bool diagonal)
        {
            this.graphic = graphic;
            this.rect = rect;
            this.diagonal = diagonal;
        }

        public override TileGraphic? Get(int x, int y)
        {
            if (rect.Width == 0 || rect.Height == 0 || !rect.Contains(x, y))
                return null;

            x -= rect.Left;
            y -= rect.Top;

            if (!diagonal)
            {
                // Centre lines are two cells thick on even sizes: width 4 marks local x 1 and 2,
                // while width 5 marks only x 2.
                if (x == rect.Width / 2 || (x == rect.Width / 2 - 1 && rect.Width % 2 == 0) ||
                    y == rect.Height / 2 || (y == rect.Height / 2 - 1 && rect.Height % 2 == 0))
                    return graphic;
            }
            else
            {
                // Each of the four lines starts at a corner, so a square rect gives two diagonals
                // and a non-square one gives four separate lines.
                if (x == y || rect.Width - 1 - x == y || x == rect.Height - 1 - y || rect.Width - 1 - x == rect.Height - 1 - y)
                    return graphic;
            }

            return null;
        }
    }
}
