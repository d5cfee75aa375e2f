/*
 * Room whose constructor fixes the floor plan to a 7-by-7 rectangle at (0,0), after the base
 * constructor has run.
 */
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    public class StartingRoom : BaseRoom
    {
        public StartingRoom(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y)
        {
            floorPlan = new Rectangle(0, 0, 7, 7);
        }
    }
}
