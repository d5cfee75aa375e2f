/*
 * Holds one fast-travel request: a delegate that supplies the target point, a stack of A* path
 * nodes, a stored PathTarget point and the AllowUnexplored flag, all set through the constructor.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.AI.AStar;
using Microsoft.Xna.Framework;

namespace MidBoss.PC
{
	public class FastTravelInfo
	{
		/// <summary>
		/// A delegate returns a fresh point on each call, so its result can differ from the fixed
		/// PathTarget value.
		/// </summary>
		public Func<Point> Target;
		public Stack<IPathNode> Path;
		public Point PathTarget;
		public bool AllowUnexplored;

		public FastTravelInfo(Func<Point> target, Point pathTarget, bool allowUnexplored, Stack<IPathNode> path)
		{
			this.Target = target;
			this.PathTarget = pathTarget;
			this.Path = path;
			this.AllowUnexplored = allowUnexplored;
		}
	}
}
