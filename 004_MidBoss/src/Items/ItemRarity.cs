namespace MidBoss.Items
{
	/// <summary>
	/// A full list of categories of item rarities, generally determined by the actual rarity in
	/// the game, or at least the hazard to get them
	/// </summary>
	public enum ItemRarity
	{
		/// <summary>
		/// The values run from 0 to 5 in declaration order, with Common lowest and Unique highest.
		/// </summary>
		Common,
		Uncommon,
		Rare,
		Epic,
		Legendary,
		Unique,
	}
}
