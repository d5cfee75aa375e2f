namespace MidBoss.Items.Equipment
{
	/// <summary>
	/// The putative type of an armor
	/// </summary>
	public enum ArmorType
	{
		/// <summary>
		/// Plate is 0, so an unset ArmorType reads as Plate.
		/// </summary>
		Plate,
		Leather,
		Cloth,
		Other,
	}
}
