using Steamworks;

#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// A base type for a Steam event.
	/// </summary>
	public class SteamEvent
	{
	}

	/// <summary>
	/// A type for achievement progress.
	/// </summary>
	public class UserAchievementStoredEvent : SteamEvent
	{
		/// <summary>
		/// An event handler for handling achievement progress.
		/// </summary>
		/// <param name="e">The event being handled.</param>
		public delegate void Handler(UserAchievementStoredEvent e);

		private UserAchievementStored_t callback;

		/// <summary>
		/// The name of the achievement.
		/// </summary>
		public readonly string AchievementName;

		/// <summary>
		/// Whether the achievement has been unlocked.
		/// </summary>
		public readonly bool Unlocked;

		/// <summary>
		/// The progress of the achievement.
		/// </summary>
		public readonly uint Progress;

		/// <summary>
		/// The maximum achievement progress.
		/// </summary>
		public readonly uint MaxProgress;

		/// <summary>
		/// Initializes a new instance of the UserAchievementStoredEvent class.
		/// </summary>
		/// <param name="callback">The stat data from Steam.</param>
		public UserAchievementStoredEvent(UserAchievementStored_t callback)
		{
			this.callback = callback;

			AchievementName = callback.m_rgchAchievementName;

			if (callback.m_nMaxProgress == 0)
			{
				Unlocked = true;
			}

			Progress = callback.m_nCurProgress;
			MaxProgress = callback.m_nMaxProgress;
		}
	}

	/// <summary>
	/// A type for when Steam stats changes.
	/// </summary>
	public class UserStatsStoredEvent : SteamEvent
	{
		/// <summary>
		/// An event handler for Steam stats changing.
		/// </summary>
		/// <param name="e">The event being handled.</param>
		public delegate void Handler(UserStatsStoredEvent e);

		private UserStatsStored_t callback;

		/// <summary>
		/// Whether or not the sending of stats failed.
		/// </summary>
		public readonly bool Failed;

		/// <summary>
		/// Whether or not the sending of stats failed because of an invalid parameter.
		/// </summary>
		public readonly bool ValidationFailure;

		/// <summary>
		/// Initializes a new instance of the UserStatsStoredEvent class.
		/// </summary>
		/// <param name="callback">The stat data from Steam.</param>
		public UserStatsStoredEvent(UserStatsStored_t callback)
		{
			this.callback = callback;

			Failed = callback.m_eResult != EResult.k_EResultOK;
			if (Failed)
			{
				ValidationFailure = callback.m_eResult ==
					EResult.k_EResultInvalidParam;
			}
		}

		/// <summary>
		/// Gets the result of sending the stat data to Steam.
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
