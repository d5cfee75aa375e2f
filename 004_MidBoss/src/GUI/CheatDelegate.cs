/*
 * Parameterless callback signature for cheat commands.
 */
namespace MidBoss.GUI
{
	public delegate void CheatDelegate();
}
