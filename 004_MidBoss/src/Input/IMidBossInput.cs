namespace MidBoss.Input
{
	/// <summary>
	/// The game's input source, as MainGame holds it (nothing calls a member of it yet).
	/// </summary>
	public interface IMidBossInput
	{
	}
}
