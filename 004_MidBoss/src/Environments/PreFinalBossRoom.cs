/*
 * Adds a room whose floor plan is entirely stone floor, whose top row is walled off by open
 * portcullises tagged bossPortcullis in their Meta, and which is decorated with four gold
 * candlesticks near its corners.
 */
using Galsavel.Framework.Random;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Environments
{
    public class PreFinalBossRoom : BlankTutorialRoom
    {
        public PreFinalBossRoom(Level parent, LevelGenerator generator, int x, int y)
            : base(parent, generator, x, y)
        {
        }

        public override void Generate()
        {
            base.Generate();

            // Runs after base.Generate, so it overwrites whatever tiles the base room laid inside
            // floorPlan.
            this.Fill(this.floorPlan, TileType.Floor, TileGraphic.StoneFloor);
            
            for (int x = this.floorPlan.Left; x < this.floorPlan.Right; ++x)
            {
                this[x, this.floorPlan.Top] = new Tile(TileType.Wall) { Graphics = TileGraphic.StonePaver };

                var portcullis = (MidBoss.Entities.Portcullis)this.SpawnEntityAt("Portcullis", x, this.floorPlan.Top);
                portcullis.Closed = false;
                portcullis.Meta["bossPortcullis"] = true;
            }
        }

        public override void Decorate()
        {
            base.Decorate();

            // Right and Bottom are exclusive, so Right - 1 and Bottom - 1 are the last column and
            // row; Top + 1 is the row just below the portcullis wall.
            this.SpawnEntityAt("Gold tall candlestick", floorPlan.Left, floorPlan.Bottom - 1);
            this.SpawnEntityAt("Gold tall candlestick", floorPlan.Right - 1, floorPlan.Bottom - 1);
            this.SpawnEntityAt("Gold tall candlestick", floorPlan.Left, floorPlan.Top + 1);
            this.SpawnEntityAt("Gold tall candlestick", floorPlan.Right - 1, floorPlan.Top + 1);
        }
    }
}
