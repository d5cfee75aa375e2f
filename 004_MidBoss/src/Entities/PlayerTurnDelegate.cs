/*
 * Parameterless callback signature for the player's turn.
 */
namespace MidBoss.Entities
{
    public delegate void PlayerTurnDelegate();
}
