/*
 * Callback with stored achievement progress and whether it newly unlocked.
 */
namespace MidBoss.Steam
{
	public delegate void AchievementProgressHandler(Achievement achievement, UserAchievementStoredEvent e, bool isNewUnlock);
}
