/*
 * Callback signature raised with the Player whose equipped forms changed.
 */
namespace MidBoss.PC
{
	public delegate void EquippedFormsChangeHandler(Player player);
}
