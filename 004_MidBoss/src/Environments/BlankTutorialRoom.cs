/*
 * A tutorial room whose content and decoration steps are overridden to place nothing.
 */
namespace MidBoss.Environments
{
	public class BlankTutorialRoom : StandardTutorialRoom
	{
		public BlankTutorialRoom(Level parent, LevelGenerator generator, int x, int y)
			: base(parent, generator, x, y)
		{

		}

		public override void CreateContent()
		{

		}

		public override void Decorate()
		{

		}
	}
}
