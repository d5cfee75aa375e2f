namespace MidBoss.Combat
{
	/// <summary>
	/// Named hazard values for the [Hazard] attribute of mobs: how dangerous a mob is, which is also its base level
	/// and what a room spends of its hazard budget to spawn it.
	/// </summary>
	public static class HazardLevel
	{
		public const int VeryLow = 1;
		public const int Low = 2;
		public const int Mortipede = 6;
		public const int Ghost = 7;
		public const int Minitaur = 8;
		public const int Warlock = 9;
		public const int HellRat = 10;
		public const int Ghoul = 13;
		public const int MiniBoss = 20;
	}
}
