/*
 * Wraps the Steam session: user name, init state, inventory and stats, overlay event, and
 * lifecycle calls.
 */
namespace MidBoss.Steam
{
	public interface ISteamManager
	{
		string Username { get; }
		bool Initialized { get; }

		ISteamInventory Inventory { get; }
		ISteamStats Stats { get; }

		event OverlayEvent.Handler OnOverlay;

		SteamInitResult Initialize();
		void Shutdown();

		void Update();
		void RunCallbacks();
	}
}
