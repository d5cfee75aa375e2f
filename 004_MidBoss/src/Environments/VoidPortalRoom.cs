/*
 * Builds the room holding the void portal. Generate layers a paver border, a paver interior and a
 * cross pattern over the floor plan, then adds a 3x3 dirt patch at its center. Decorate puts gold
 * candlesticks in the four corners and the portal entity on that center tile.
 */
using Microsoft.Xna.Framework;
using MidBoss.Environments.Patterns;

namespace MidBoss.Environments
{
	public class VoidPortalRoom : BlankTutorialRoom
	{
		public VoidPortalRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y)
		{
		}

		public override void Generate()
		{
			base.Generate();
			
			var floor = floorPlan;
			Fill(floor, TileType.Floor, new EdgePattern(Translate(floor),
							 TileGraphic.StonePaver)); // border
			floor.Inflate(-1, -1);
			Fill(floor, TileType.Floor, TileGraphic.StonePaver);
			Fill(floor, TileType.Floor, new CrossPattern(Translate(floorPlan), TileGraphic.StonePaver, false));
			// With the generator's (1,1,9,9) plan the center is (5,5), so the dirt covers columns
			// and rows 4 to 6.
			Fill(new Rectangle(floorPlan.Center.X - 1, floorPlan.Center.Y - 1, 3, 3),
				TileType.Floor, TileGraphic.Dirt);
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
			SpawnEntityAt("Void Portal", floorPlan.Center.X, floorPlan.Center.Y);
		}
	}
}
