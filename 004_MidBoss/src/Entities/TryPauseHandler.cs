/*
 * Pause query callback; pause is passed by ref so each handler can change it.
 */
namespace MidBoss.Entities
{
	public delegate void TryPauseHandler(IMobile mobile, ref bool pause);
}
