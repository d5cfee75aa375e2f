/*
 * Checks that BinConverter reads bytes 12 34 56 78 as 0x12345678 big-endian and as 0x78563412
 * little-endian, and that ToUInt16 with no Endian argument reads big-endian.
 */
using TextureFontLib;
using Xunit;

namespace MidBoss.Tests
{
    public class BinConverterTests
    {
        [Fact]
        public void ReadsTheSameBytesBigAndLittleEndian()
        {
            byte[] data = { 0x12, 0x34, 0x56, 0x78 };
            Assert.Equal(0x12345678, BinConverter.ToInt32(data, 0, Endian.Big));
            Assert.Equal(0x78563412, BinConverter.ToInt32(data, 0, Endian.Little));
            Assert.Equal((ushort)0x1234, BinConverter.ToUInt16(data, 0));
            Assert.Equal((ushort)0x3412, BinConverter.ToUInt16(data, 0, Endian.Little));
        }
    }
}
