/*
 * Marks a circle within a tile rectangle. The constructor computes the points once with a midpoint
 * circle walk clipped to the rectangle, and Get answers each tile query from that list. Without
 * fill, only outline cells get the graphic. With fill, the points are sorted by row and then
 * column, and Get fills horizontal spans between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments.Patterns
{
    public class CirclePattern : FillPattern
    {
        TileGraphic graphic;
        Rectangle rect;
        int radius;
        Point center;
        bool fill;
        List<Point> points;

        /// <summary>
        /// The default circle is centred in rect with a radius of half the smaller side, so a 10x6
        /// rect gives radius 3.
        /// </summary>
        public CirclePattern(Rectangle rect, TileGraphic graphic, bool fill = false) : this(rect, rect.Center, Math.Min(rect.Width / 2, rect.Height / 2), graphic, fill)
        {
        }

        public CirclePattern(Rectangle rect, Point center, int radius, TileGraphic graphic, bool fill = false)
        {
            this.graphic = graphic;
            this.rect = rect;
            this.center = center;
            this.radius = radius;
            this.fill = fill;

            // Sorting by Y and then X is what lets Get treat neighbouring list entries on a row as
            // the ends of a span.
            this.points = this.fill ? EnumerateCirclePoints(rect, center.X, center.Y, radius).OrderBy(p => p.Y).ThenBy(p => p.X).ToList() : EnumerateCirclePoints(rect, center.X, center.Y, radius).ToList();
        }

        /// <summary>
        /// Outline queries scan the list linearly. With fill, a tile is set when a point on row y
        /// and the next point in sorted order bracket x. For radius 2 at (0, 0), row 0 holds x =
        /// -2, -2, 2, 2, so the pair (-2, 2) fills x from -2 to 2.
        /// </summary>
        public override TileGraphic? Get(int x, int y)
        {
            if (!fill)
            {
                if (points.Contains(new Point(x, y)))
                    return graphic;
            }
            else
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (points[i].Y == y && i + 1 < points.Count && x >= points[i].X && x <= points[i + 1].X)
                        return graphic;
                }
            }

            return null;
        }
        /// <summary>
        /// Walks one octant and mirrors each step eight ways. d starts at the integer form of 5/4 -
        /// r, which is 0 for radius 2 because -3/4 truncates to 0. Points outside rect are skipped,
        /// with Right and Bottom treated as exclusive. Octant edges such as x = 0 yield the same
        /// point more than once.
        /// </summary>
        public static IEnumerable<Point> EnumerateCirclePoints(Rectangle rect, int centerX, int centerY, int radius)
        {
            int d = (5 - radius * 4) / 4;
            int x = 0;
            int y = radius;

            do
            {
                if (centerX + x >= rect.Left && centerX + x <= rect.Right - 1 && centerY + y >= rect.Top && centerY + y <= rect.Bottom - 1)
                    yield return new Point(centerX + x, centerY + y);

                if (centerX + x >= rect.Left && centerX + x <= rect.Right - 1 && centerY - y >= rect.Top && centerY - y <= rect.Bottom - 1)
                    yield return new Point(centerX + x, centerY - y);

                if (centerX - x >= rect.Left && centerX - x <= rect.Right - 1 && centerY + y >= rect.Top && centerY + y <= rect.Bottom - 1)
                    yield return new Point(centerX - x, centerY + y);

                if (centerX - x >= rect.Left && centerX - x <= rect.Right - 1 && centerY - y >= rect.Top && centerY - y <= rect.Bottom - 1)
                    yield return new Point(centerX - x, centerY - y);

                if (centerX + y >= rect.Left && centerX + y <= rect.Right - 1 && centerY + x >= rect.Top && centerY + x <= rect.Bottom - 1)
                    yield return new Point(centerX + y, centerY + x);

                if (centerX + y >= rect.Left && centerX + y <= rect.Right - 1 && centerY - x >= rect.Top && centerY - x <= rect.Bottom - 1)
                    yield return new Point(centerX + y, centerY - x);

                if (centerX - y >= rect.Left && centerX - y <= rect.Right - 1 && centerY + x >= rect.Top && centerY + x <= rect.Bottom - 1)
                    yield return new Point(centerX - y, centerY + x);

                if (centerX - y >= rect.Left && centerX - y <= rect.Right - 1 && centerY - x >= rect.Top && centerY - x <= rect.Bottom - 1)
                    yield return new Point(centerX - y, centerY - x);

                // A negative d keeps y, while any other value also moves one row inward.
                if (d < 0)
                {
                    d += 2 * x + 1;
                }
                else
                {
                    d += 2 * (x - y) + 1;
                    y--;
                }
                x++;
            }
            while (x <= y);
        }
    }
}
