/*
 * Callback an item invokes after use, flagging spent and turn-taking.
 */
namespace MidBoss.Items
{
	public delegate void ItemUsedHandler(IItem item, bool spent, bool takeTurn);
}
