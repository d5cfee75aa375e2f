/*
 * Names eight facings, four straight and four diagonal, with fixed integer values 0 to 7.
 */
namespace MidBossClassic
{
    public enum Direction
    {
        Down = 0, Up = 1, Left = 2, Right = 3, DownLeft = 4, DownRight = 5, UpLeft = 6, UpRight = 7
    }
}
