/*
 * Names two axes, north–south and east–west, as enum values.
 */
namespace MidBoss
{
    public enum Axis
    {
        NorthSouth,
        EastWest
    }
}
