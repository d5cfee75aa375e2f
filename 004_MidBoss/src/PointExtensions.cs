/*
 * Point helpers: Add sums two points' coordinates, and Translate steps a point by a distance along
 * one of eight directions, each changing X, Y or both.
 */
using Microsoft.Xna.Framework;

namespace MidBoss
{
	public static class PointExtensions
	{
		public static Point Add(this Point point, Point offset)
		{
			return new Point(point.X + offset.X, point.Y + offset.Y);
		}

		public static Point Translate(this Point point, Direction direction, int distance = 1)
		{
			// Opposite directions give opposite offsets: from (5,5) with distance 2, Up gives
			// (3,3) and Down gives (7,7).
			switch(direction)
			{
				case Direction.UpLeft:
					return new Point(point.X - distance, point.Y);

				case Direction.Up:
					return new Point(point.X - distance, point.Y - distance);

				case Direction.UpRight:
					return new Point(point.X, point.Y - distance);

				case Direction.Right:
					return new Point(point.X + distance, point.Y - distance);

				case Direction.DownRight:
					return new Point(point.X + distance, point.Y);

				case Direction.Down:
					return new Point(point.X + distance, point.Y + distance);

				case Direction.DownLeft:
					return new Point(point.X, point.Y + distance);

				case Direction.Left:
					return new Point(point.X - distance, point.Y + distance);

				// Any other Direction value returns the point unchanged.
				default:
					return point;
			}
		}
	}
}
