/*
 * One bit per cell of a 3x3 grid, from bit 0 TopLeft to bit 8 BottomRight.
 */
namespace MidBoss.GUI
{
    public enum MiniMapFlags : int
    {
        TopLeft = (1 << 0),
        Top = (1 << 1),
        TopRight = (1 << 2),
        Left = (1 << 3),
        Center = (1 << 4),
        Right = (1 << 5),
        BottomLeft = (1 << 6),
        Bottom = (1 << 7),
        BottomRight = (1 << 8),
    }
}
