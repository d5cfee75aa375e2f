/*
 * Turn outcomes: done, paused, or waiting for input.
 */
namespace MidBoss.Entities
{
	public enum TurnState
	{
		Done,
		Paused,
		WaitingForInput,
	}
}
