/*
 * Builds and furnishes the room holding the final boss. Generate layers floor graphics over the
 * base room's floor plan. Decorate places corner candlesticks, trapped armor stands and trapped
 * weapon racks, then covers every walkable tile with a final-boss cutscene trigger aimed at the
 * room center. It ends by publishing the room's world-space floor plan to the level as the respawn
 * area.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Patterns;
using Microsoft.Xna.Framework;
using MidBoss.Entities.CutsceneTriggers;

namespace MidBoss.Environments
{
	public class FinalBossRoom : BlankTutorialRoom
	{
		public FinalBossRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y)
		{
		}

		public override void Generate()
		{
			base.Generate();
			
			// Rectangle is a struct, so the Inflate below shrinks only this copy and floorPlan
			// keeps the full area for the later fills. With the 11x11 plan the boss floor
			// generator sets for this room, floor becomes (1,1,9,9) and the circle radius
			// floor.Width/2 - 1 is 9/2 - 1 = 3.
			var floor = floorPlan;
			Fill(floor, TileType.Floor, new EdgePattern(Translate(floor),
							 TileGraphic.StonePaver)); // border
			floor.Inflate(-1, -1);
			Fill(floor, TileType.Floor, TileGraphic.StonePaver);
			Fill(floorPlan, TileType.Floor, new CrossPattern(Translate(floorPlan),
				TileGraphic.MarbleLight, true));
			Fill(floorPlan, TileType.Floor, new CirclePattern(Translate(floor),
				Translate(floor).Center, floor.Width/2 - 1, TileGraphic.StonePaver, true));
			Fill(floorPlan, TileType.Floor, new CirclePattern(Translate(floor),
				Translate(floor).Center, floor.Width/2 - 1, TileGraphic.Dirt, false));
			Fill(floorPlan, TileType.Floor, new CrossPattern(Translate(floor),
				TileGraphic.MarbleLight, false));
			// Mark the center of the room.
			this[floorPlan.Center.X, floorPlan.Center.Y] = new Tile(TileType.Floor){
				Graphics = TileGraphic.MarbleDark
			};
		}
		
		public override void Decorate()
		{
			base.Decorate();
			SpawnEntityAt("Gold tall candlestick", floorPlan.Left,
				floorPlan.Bottom - 1);
			SpawnEntityAt("Gold tall candlestick", floorPlan.Right - 1,
				floorPlan.Bottom - 1);
			SpawnEntityAt("Gold tall candlestick", floorPlan.Left,
				floorPlan.Top);
			SpawnEntityAt("Gold tall candlestick", floorPlan.Right - 1,
				floorPlan.Top);
			// Stands sit on the left and right edges at a third and two thirds of the height,
			// which is rows 3 and 7 for an 11-tall plan starting at 0. Each one draws its seed
			// from the level's seed generator in call order, so reordering these spawns changes
			// which seed each gets.
			var stand = (ArmorStand)SpawnEntityAt("Armor stand", floorPlan.Left,
				floorPlan.Top + floorPlan.Height / 3);
			stand.Seed = Parent.EntitySeedGenerator.Next();
			stand.Trapped = true;
			stand.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(stand.Position), false);
			stand = (ArmorStand)SpawnEntityAt("Armor stand", floorPlan.Left,
				floorPlan.Top + floorPlan.Height * 2 / 3);
			stand.Seed = Parent.EntitySeedGenerator.Next();
			stand.Trapped = true;
			stand.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(stand.Position), false);
			stand = (ArmorStand)SpawnEntityAt("Armor stand", floorPlan.Right - 1,
				floorPlan.Top + floorPlan.Height / 3);
			stand.Seed = Parent.EntitySeedGenerator.Next();
			stand.Trapped = true;
			stand.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(stand.Position), false);
			stand = (ArmorStand)SpawnEntityAt("Armor stand", floorPlan.Right - 1,
				floorPlan.Top + floorPlan.Height * 2 / 3);
			stand.Seed = Parent.EntitySeedGenerator.Next();
			stand.Trapped = true;
			stand.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(stand.Position), false);
			// Racks go on the top row at Width/3 - 1 and Width*2/3 + 1 from the left edge, which
			// is columns 2 and 8 for an 11-wide plan.
			var wrack = (WeaponRack)SpawnEntityAt("Weapon rack", floorPlan.Left
				+ floorPlan.Width / 3 - 1, floorPlan.Top);
			wrack.Seed = Parent.EntitySeedGenerator.Next();
			wrack.Trapped = true;
			wrack.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(wrack.Position), false);
			wrack = (WeaponRack)SpawnEntityAt("Weapon rack", floorPlan.Left
				+ floorPlan.Width * 2 / 3 + 1, floorPlan.Top);
			wrack.Seed = Parent.EntitySeedGenerator.Next();
			wrack.Trapped = true;
			wrack.Direction = DecoPlacer.OrientAlongWall(this,
				WorldToLocal(wrack.Position), false);
			for (int y = floorPlan.Top; y <= floorPlan.Bottom; y++) {
				for (int x = floorPlan.Left; x < floorPlan.Right; x++) {
					if (this[x, y].IsWalkable) {
						// All triggers share one Destination: the plan's center in world
						// coordinates.
						var trigger = (FinalBossTrigger)SpawnEntityAt("Cutscene.FinalBoss", x, y);
						trigger.Destination = Translate(floorPlan.Center);
					}
				}
			}
			Parent.Meta["respawnArea"] = Translate(floorPlan);
		}
	}
}
