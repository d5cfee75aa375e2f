/*
 * Animation categories: scaled, movement, attack, idle or other.
 */
namespace MidBoss.Graphics
{
    public enum AnimationType
    {
        Scaled,
        Movement,
        Attack,
        Idle,
        Other,
    }

}
