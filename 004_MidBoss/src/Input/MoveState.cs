/*
 * Movement states: idle, started or busy.
 */
namespace MidBoss.Input
{
    public enum MoveState
    {
        Idle,
        Started,
        Busy,
    }
}
