/*
 * Outcome of Steam initialization: success, restart needed, or failure.
 */
namespace MidBoss.Steam
{
	public enum SteamInitResult
	{
		OK,
		RestartRequired,
		Failed
	}	
}
