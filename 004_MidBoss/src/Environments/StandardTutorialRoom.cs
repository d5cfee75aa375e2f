/*
 * A standard room with candlestick decoration on, extra containers off, and no chests.
 */
namespace MidBoss.Environments
{
	public class StandardTutorialRoom : StandardRoom
	{
		public StandardTutorialRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y, true, false)
		{
			ChestChance = 0;
			SilverChestChance = 0;
		}
	}
}
