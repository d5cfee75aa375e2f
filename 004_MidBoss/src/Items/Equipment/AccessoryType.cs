namespace MidBoss.Items.Equipment
{
	/// <summary>
	/// The putative type of an accessory
	/// </summary>
	public enum AccessoryType
	{
		/// <summary>
		/// Ring is 0, so an unset AccessoryType reads as Ring.
		/// </summary>
		Ring,
		Amulet,
		Earring,
		Other,
	}
}
