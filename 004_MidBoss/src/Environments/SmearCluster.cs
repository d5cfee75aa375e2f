/*
 * Places smear decorations at a cluster position. Decorate either spawns one plain smear there or,
 * half the time and when space allows, a 2x2 block whose four smears each get a quadrant by their
 * corner. Tiles are checked with CanPlace and reserved as smears spawn, so Decorate only places
 * smears on floor tiles that are not yet reserved.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Environments
{
	public class SmearCluster : Cluster
	{
		public SmearCluster(BaseRoom room, Point position)
			: base(room, position, ClusterAnchor.Any, AnchorBehavior.PreferAnchor, 2)
		{
		}

		public virtual void Spawn(Point pos, Smear.SmearQuadrant quadrant)
		{
			var s = (Smear)Room.SpawnEntityAt("Smear", pos.X, pos.Y);
			s.Quadrant = quadrant;
			// Variation is 0 or 1.
			s.Variation = Random.Next(2);
			Room.ReserveTile(pos);
		}

		public override void Start()
		{
		}

		private bool CanPlace(int x, int y)
		{
			return Room[x, y].Type == TileType.Floor
			&& !Room.IsReserved(new Point(x, y));
		}

		private void TryFit(Point position, int xoff, int yoff,
			List<Rectangle> areas)
		{
			if (CanPlace(position.X, position.Y)
				&& CanPlace(position.X+xoff, position.Y)
				&& CanPlace(position.X, position.Y+yoff)
				&& CanPlace(position.X+xoff, position.Y+yoff))
			{
				// Normalizes the tile pair into a top-left corner. For position (5,5) with offsets
				// (-1,1), this gives Rectangle(4,5,2,2).
				int x1 = xoff < 0 ? position.X + xoff : position.X;
				int y1 = yoff < 0 ? position.Y + yoff : position.Y;
				int x2 = xoff > 0 ? position.X + xoff : position.X;
				int y2 = yoff > 0 ? position.Y + yoff : position.Y;
				areas.Add(new Rectangle(x1, y1, x2-x1+1, y2-y1+1));
			}
		}

		public override bool Decorate()
		{
			// Returns true without spawning anything when the anchor tile itself is taken.
			if (!CanPlace(Position.X, Position.Y))
				return true;
			bool placeBig = Random.NextDouble() < 0.5;
			Rectangle placeArea = Rectangle.Empty;
			if (placeBig)
			{
				var options = new List<Rectangle>();
				TryFit(Position, -1, -1, options);
				TryFit(Position, 1, -1, options);
				TryFit(Position, -1, 1, options);
				TryFit(Position, 1, 1, options);
				if (options.Count == 0)
					placeBig = false;
				else
					placeArea = options[Random.Next(options.Count)];
			}
			if (placeBig)
			{
				// Spawn smears in a 2x2 block
				foreach (var pos in placeArea.Positions())
					Spawn(pos, QuadrantFromPosition(placeArea, pos));
			}
			else
			{
				// Spawn a single smear
				Spawn(Position, Smear.SmearQuadrant.None);
			}
			return true;
		}

		private Smear.SmearQuadrant QuadrantFromPosition(Rectangle area, Point p)
		{
			// Within the 2x2 block, top-left maps to Top, bottom-left to Left, top-right to Right
			// and bottom-right to Bottom.
			if (p.X == area.Left && p.Y == area.Top)
				return Smear.SmearQuadrant.Top;
			if (p.X == area.Left)
				return Smear.SmearQuadrant.Left;
			if (p.Y == area.Top)
				return Smear.SmearQuadrant.Right;
			return Smear.SmearQuadrant.Bottom;
		}
	}
}
