namespace MidBoss.Items
{
	/// <summary>
	/// Used to determine the amount of turns exposed to traps when an item is thrown
	/// </summary>
	public enum ItemWeight
	{
		/// <summary>
		/// None is 0, so an unset weight reads as None.
		/// </summary>
		None,
		ExtremelyLight,
		Light,
		Medium,
		Heavy,
		ExtremelyHeavy,
	}
}
