/*
 * Callback type receiving new-game-plus choices: four flags and one integer boost.
 */
using MidBoss.PC;

namespace MidBoss.GUI
{
	public delegate void NewGamePlusConfirm(bool keepItems, bool keepAbilities, int ngPlusBoost, bool randomizeSeed, bool resetLives);
}
