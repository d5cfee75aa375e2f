/*
 * Mouse pointer modes, with A and B variants for move and fast travel.
 */
namespace MidBoss
{
    public enum MousePointer
    {
        Default,
        Salvage,
        Favorite,
        Identify,
        Bless,
        MoveA,
        MoveB,
        FastTravelA,
        FastTravelB,
    }
}
