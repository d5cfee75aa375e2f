/*
 * Named game-state flags; values are implicit from zero, so reordering members renumbers them.
 */
namespace MidBoss.PC
{
	public enum GameFlags
	{
		IntroSeen,
		MerchantAggro,
		CratefishKingIntroduced,
		LichLordCutsceneStarted,
		LichLordsDead,
		ZombieKilled,
		SkeletonKilled,
		LichLordsDishonorableStart,
		Backpack,
		BagOfHolding,
		PotionPouch,
		PocketLibrary,
	}
}
