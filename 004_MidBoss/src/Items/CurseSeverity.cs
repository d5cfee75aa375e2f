/*
 * Curse levels with explicit values 0 to 3, rising from None to Severe.
 */
namespace MidBoss.Items
{
	public enum CurseSeverity
	{
		None = 0,
		Mild = 1,
		Normal = 2,
		Severe = 3,
	}

}
