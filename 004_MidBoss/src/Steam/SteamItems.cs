/*
 * Card border items with explicit numeric values spaced by hundreds.
 */
namespace MidBoss.Steam
{
	public enum SteamItems
	{
		PlatinumCardBorder = 100,
		PrideCardBorder = 200,
		StPatrickCardBorder = 300
	}
}
