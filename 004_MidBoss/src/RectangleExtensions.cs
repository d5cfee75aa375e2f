/*
 * Yields every integer point in a rectangle row by row, excluding the Right and Bottom edges.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MidBoss
{
	public static class RectangleExtensions
	{
		public static IEnumerable<Point> Positions(this Rectangle rect)
		{
			for(int y = rect.Y; y < rect.Bottom; y++)
				for(int x = rect.X; x < rect.Right; x++)
					yield return new Point(x, y);
		}
	}
}
