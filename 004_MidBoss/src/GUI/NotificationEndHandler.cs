/*
 * Callback signature receiving the GameNotification that ended.
 */
namespace MidBoss.GUI
{
	public delegate void NotificationEndHandler(GameNotification notification);

}
