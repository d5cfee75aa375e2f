/*
 * Sprite pivot options: feet or center.
 */
namespace MidBoss.Graphics.Sprites
{
    public enum PivotPoint
    {
        Feet,
        Center,
    }
}
