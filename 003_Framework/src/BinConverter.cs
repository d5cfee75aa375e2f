using System;

namespace Galsavel.Framework
{
    public static class BinConverter
    {
        /// <summary>
        /// Writes the four bytes of a value into a buffer in the given byte order.
        /// </summary>
        public static void WriteBytes(byte[] buffer, int offset, int value, Endian endian)
        {
            bool little = endian == Endian.Little || (endian == Endian.System && BitConverter.IsLittleEndian);
            for (int i = 0; i < 4; i++)
            {
                int shift = little ? i * 8 : (3 - i) * 8;
                buffer[offset + i] = (byte)(value >> shift);
            }
        }
    }
}
