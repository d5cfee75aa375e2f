using System.Linq;

namespace Galsavel.Framework.BitOps
{
    /// <summary>
    /// A row of bits of any length; adding two fields joins them.
    /// </summary>
    public class BitField
    {
        private Bit[] bits;

        public BitField(Bit[] bits)
        {
            this.bits = bits;
        }

        public static BitField operator +(BitField b1, BitField b2)
        {
            return new BitField(b1.bits.Concat(b2.bits).ToArray());
        }
    }
}
