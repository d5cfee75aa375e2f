
/*
 * Two parameterless callback types, one for player movement, one for blocked movement.
 */
namespace MidBoss.Input
{
    public delegate void PlayerMovementDelegate();
    public delegate void MovementBlockedDelegate();
}
