using Steamworks;

#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// A type for when Steam has sent the user's stats.
	/// </summary>
	public class UserStatsReceivedEvent : SteamEvent
	{
		/// <summary>
		/// An event handler for Steam stats arriving.
		/// </summary>
		/// <param name="e">The event being handled.</param>
		public delegate void Handler(UserStatsReceivedEvent e);

		private UserStatsReceived_t callback;

		/// <summary>
		/// Whether or not retrieving the stats failed.
		/// </summary>
		public readonly bool Failed;

		/// <summary>
		/// Initializes a new instance of the UserStatsReceivedEvent class.
		/// </summary>
		/// <param name="callback">The stat data from Steam.</param>
		public UserStatsReceivedEvent(UserStatsReceived_t callback)
		{
			this.callback = callback;
			Failed = callback.m_eResult != EResult.k_EResultOK;
		}

		/// <summary>
		/// Gets the result of retrieving the stat data from Steam.
		/// </summary>
		public EResult Result
		{
			get
			{
				return callback.m_eResult;
			}
		}
	}
}
#endif
