namespace Galsavel.Framework.BitOps
{
    /// <summary>
    /// Sets and clears flags in a bitfield.
    /// </summary>
    public static class BitMask
    {
        public static void Set(ref uint value, uint flag)
        {
            value |= flag;
        }

        public static void Unset(ref uint value, uint flag)
        {
            value &= ~flag;
        }
    }
}
