namespace MidBoss.Steam
{
	public interface ISteamStats
	{
		event AchievementProgressHandler OnAchievementProgress;

		void StoreStats();

		/// <summary>
		/// Creates an int-based stat on Steam's backend
		/// </summary>
		Stat<int> AddIntStat(string name);

		/// <summary>
		/// Creates an float-based stat on Steam's backend
		/// </summary>
		Stat<float> AddFloatStat(string name);

		/// <summary>
		/// Adds a bulk list of achievements to check on throughout the game client
		/// </summary>
		void AddAchievements(System.Collections.Generic.IEnumerable<Achievement> achievements);

		void AddAchievement(Achievement achievement);
		void Unlock(Achievement achievement);

		/// <summary>
		/// The struct constraint admits only value types, which matches the Stat&lt;int&gt; and
		/// Stat&lt;float&gt; instances returned by the Add methods.
		/// </summary>
		void SetStat<T>(Stat<T> stat, T value) where T : struct;
	}	
}
