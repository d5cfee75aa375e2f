/*
 * Draws line charts into new bitmaps. Graph sorts the points by x, scales x and y so that the
 * smallest and largest value of each span the full width and height, draws optional gray
 * gridlines, then joins neighboring points with black lines. FromEasing samples an easing over 0
 * to 1 and passes the result to Graph with horizontal gridlines at 0 and 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Galsavel.Framework.Easing;

namespace Galsavel.Framework.Imaging
{
    /// <summary>
    /// Class for graphing stuff :DD
    /// </summary>
    public class Grapher
    {
        /// <summary>
        /// Turns a dictionary of floats into a graph image
        /// </summary>
        /// <param name="width">Width of the image</param>
        /// <param name="height">Height of the image</param>
        /// <param name="points">Points to plot: (x,y)</param>
        /// <param name="horizontals">Ys to draw horizontal gridlines on</param>
        /// <param name="verticals">Xs to draw vertical gridlines on</param>
        /// <returns>Image of a graph</returns>
        public static Bitmap Graph(int width, int height,
            Dictionary<float, float> points,
            List<float> horizontals = null,
            List<float> verticals = null)
        {
            Bitmap bitmap = new Bitmap(width, height);
            // Sorting the keys makes the curve join points in ascending x, whatever order the
            // dictionary holds them in.
            List<float> keys = points.Keys.ToList();
            keys.Sort();

            float minY = float.MaxValue;
            float maxY = float.MinValue;

            foreach (float y in points.Values)
            {
                minY = Math.Min(y, minY);
                maxY = Math.Max(y, maxY);
            }

            float rangeY = maxY - minY;
            // At least one point is required, since the first and last sorted keys give the x
            // range.
            float minX = keys[0];
            float maxX = keys[keys.Count - 1];
            float rangeX = maxX - minX;

            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);

            Pen pen = new Pen(Color.Gray);

            if (horizontals != null)
            {
                foreach (float horz in horizontals)
                {
                    // Y is flipped because bitmap rows grow downward; with minY 0, maxY 2 and
                    // height 200, a value of 0.5 scales to 50 and lands on row 150.
                    graphics.DrawLine(pen, new Point(0, height - Calc.Round((horz - minY) / rangeY * height)),
                        new Point(width, height - Calc.Round((horz - minY) / rangeY * height)));
                }
            }

            if (verticals != null)
            {
                foreach (float vert in verticals)
                {
                    // X scales linearly, so minX falls on column 0 and maxX on column width.
                    graphics.DrawLine(pen, new Point(Calc.Round((vert - minX) / rangeX * width), 0),
                        new Point(Calc.Round((vert - minX) / rangeX * width), height));
                }
            }

            // The curve is drawn after the gridlines so its black lines lie on top of them.
            pen.Color = Color.Black;

            Point? previous = null;

            foreach (float x in keys)
            {
                float y = points[x];

                int px = Calc.Round((x - minX) / rangeX * width);
                int py = height - Calc.Round((y - minY) / rangeY * height);
                Point point = new Point(px, py);

                // The first point has no predecessor, so it is only remembered; each later point
                // draws a segment from the one before.
                if (previous.HasValue)
                {
                    graphics.DrawLine(pen, previous.Value, point);
                }

                previous = point;
            }

            return bitmap;
        }

        public static Bitmap FromEasing(IEasing easingFormula, int width = 400, int height = 200)
        {
            Dictionary<float, float> points = new Dictionary<float, float>();

            // With the default width of 400 this gives 200 steps, so 201 points at x = 0, 0.005,
            // and so on up to 1.
            int steps = width / 2;

            for (int i = 0; i <= steps; i++)
            {
                float step = (float)i / steps;
                points[step] = easingFormula.EaseF(step);
            }

            // The gridlines at 0 and 1 mark the easing's start and end values; since the y range
            // comes from the sampled curve, an easing that overshoots leaves them inside the image
            // instead of on its edges.
            return Graph(width, height, points, new List<float>(new float[]
            {
                0.0f,
                1.0f
            }));
        }
    }
}
