using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

#if XNA5
namespace Galsavel.Framework.Xna
#else
namespace Galsavel.Framework.Xna
#endif
{
	public class GridRay
	{
		private Point from, to;
		private List<Point> points;
		private bool done = false;
		private bool steep = false;
		private bool reversed = false;

		private int xStep, yStep, deltaX, deltaY, error;
		private int x, y;

		public GridRay(Point from, Point to)
		{
			points = new List<Point>();
			int x0 = from.X;
			int x1 = to.X;
			int y0 = from.Y;
			int y1 = to.Y;
			steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);

			if (steep)
			{
				FlipXY(ref x0, ref y0);
				FlipXY(ref x1, ref y1);
			}

			if (x0 > x1)
			{
				reversed = true;
				xStep = -1;
			}
			else
			{
				reversed = false;
				xStep = 1;
			}


			if (y0 < y1)
				yStep = 1;
			else
				yStep = -1;

			deltaX = Math.Abs(x1 - x0);
			deltaY = Math.Abs(y1 - y0);

			this.from = new Point(x0, y0);
			this.to = new Point(x1, y1);

			x = this.from.X;
			y = this.from.Y;
		}

		private void FlipXY(ref int x, ref int y)
		{
			int temp = x;
			x = y;
			y = temp;
		}

		public List<Point> Cast()
		{
			if (!done)
			{
				points.Clear();
				while (!done)
					Step();
			}

			return points;
		}

		public Point Step()
		{
			Point cast;
			if (steep)
				cast = new Point(y, x);
			else
				cast = new Point(x, y);

			points.Add(cast);

			if (reversed)
			{
				if (x <= to.X)
				{
					done = true;
					return cast;
				}
			}
			else
			{
				if (x >= to.X)
				{
					done = true;
					return cast;
				}
			}

			error += deltaY;
			if ((error << 1) >= deltaX)
			{
				y += yStep;
				error -= deltaX;
			}
			x += xStep;

			return cast;
		}

		public static List<Point> Cast(Point from, Point to)
		{
			GridRay ray = new GridRay(from, to);
			return ray.Cast();
		}

		public void Reverse()
		{
			if (!Done)
				throw new InvalidOperationException("Cannot reverse ray: was not started or done casting");

			Points.Reverse();
		}

		public bool Done
		{
			get
			{
				return done;
			}
		}

		public List<Point> Points
		{
			get
			{
				return points;
			}
		}
	}
}
