namespace MidBoss.Items.Equipment
{
	/// <summary>
	/// A putative type of boots
	/// </summary>
	public enum BootsType
	{
		/// <summary>
		/// Heavy is 0, so an unset BootsType reads as Heavy.
		/// </summary>
		Heavy,
		Light,
		Other,
	}
}
