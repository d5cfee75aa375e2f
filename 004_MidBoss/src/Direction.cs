/*
 * Eight compass steps numbered 0 to 7 from Left, with None as -1.
 */
namespace MidBoss
{
    public enum Direction
    {
        None = -1,
        Left = 0,
        UpLeft,
        Up,
        UpRight,
        Right,
        DownRight,
        Down,
        DownLeft
    }
}
