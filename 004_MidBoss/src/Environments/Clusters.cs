/*
 * Room decorations placed as clusters at a point. TryAnchor looks for a nearby spot, in random
 * order, that DecoPlacer accepts for the cluster's anchor kind. It moves Position there when one
 * is found. Decorate spawns at whatever Position holds, so TryAnchor must run before it to have
 * any effect. SimpleCluster spawns one named entity, optionally turned along the wall.
 * AnvilCluster is a SimpleCluster for "Anvil" with an open anchor and PreferAnchor behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Items;
using MidBoss.Combat;
using MidBoss.Graphics;
using Galsavel.Framework.Random;
using MidBoss.Entities;

namespace MidBoss.Environments
{
	public abstract class Cluster
	{
		// Place within a room, tries to orient with a
		// neighboring object if possible.

		public BaseRoom Room { get; set; }
		public Point Position { get; set; }
		public ClusterAnchor Anchor { get; protected set; }
		public AnchorBehavior Behavior { get; protected set; }
		public int AnchorRadius { get; protected set; }

		public Cluster(BaseRoom room, Point position, ClusterAnchor anchor, AnchorBehavior behavior, int radius = 2)
		{
			Room = room;
			Position = position;
			Anchor = anchor;
			Behavior = behavior;
			AnchorRadius = radius;
		}

		public bool TryAnchor()
		{
			// The candidates are shuffled with the room's generator, so any accepted point may be
			// chosen, not just the nearest one.
			var locations = anchorLocations.ToList();
			locations.Shuffle(Random);

			foreach (Point p in locations)
			{
				if (DecoPlacer.CanAnchor(Room, Anchor, p))
				{
					Position = p;
					return true;
				}
			}
			// When no point is accepted, PreferAnchor still reports success and keeps the original
			// Position; any other behaviour reports failure.
			return Behavior == AnchorBehavior.PreferAnchor;
		}

		private IEnumerable<Point> anchorLocations
		{
			get
			{
				// With radius 2 this scans a 5x5 square of 25 points, Position included, keeping
				// only those inside the room's AnchorArea.
				for (int y = -AnchorRadius; y <= AnchorRadius; ++y)
				{
					for (int x = -AnchorRadius; x <= AnchorRadius; ++x)
					{
						var pos = new Point(Position.X + x, Position.Y + y);

						if (Room.AnchorArea.Contains(pos))
						{
							yield return new Point(Position.X + x, Position.Y + y);
						}
					}
				}
			}
		}

		public Random Random
		{
			get
			{
				return Room.Random;
			}
		}

		public abstract void Start();
		public abstract bool Decorate();
	}

	public class SimpleCluster : Cluster
	{
		private string spawnName;

		public bool OrientAlongWall { get; set; }
		
		public SimpleCluster(BaseRoom room, Point position, ClusterAnchor anchor, AnchorBehavior behavior, string spawnName) : 
			base (room, position, anchor, behavior)
		{
			// Defaults to true; callers can switch it off after construction, before Decorate
			// runs.
			OrientAlongWall = true;
			this.spawnName = spawnName;
		}

		public override void Start()
		{ 
		}

		public override bool Decorate()
		{
			var spawn = Room.SpawnEntityAt(spawnName, Position.X, Position.Y);
			if (OrientAlongWall)
			{
				spawn.Direction = DecoPlacer.OrientAlongWall(Room, Position);
			}
			
			return true;
		}
	}

	public class AnvilCluster : SimpleCluster
	{
		public AnvilCluster(BaseRoom room, Point position) :
			base(room, position, ClusterAnchor.Open, AnchorBehavior.PreferAnchor, "Anvil")
		{

		}
	}
}
