/*
 * Converts primitive values to and from byte arrays in a chosen byte order, and converts strings
 * to and from UTF-8 bytes. Each multi-byte reader and writer switches on Endian. Little and Big
 * compare the requested order with the host order cached at type initialisation and reverse bytes
 * only when the two differ, while System uses host order unchanged. Big is the default argument,
 * and any Endian value outside the three named ones takes the Big branch. Unsigned and char
 * overloads reuse the signed method of the same width through a cast, so they share its byte
 * handling.
 */
using System;
using System.Linq;
using System.Text;

namespace TextureFontLib
{
    /// <summary>
    /// Byte order of the data being read or written; System means the running machine's own order,
    /// so the same bytes can give different results on different hosts.
    /// </summary>
    public enum Endian : byte
    {
        Little,
        Big,
        System
    }

    public static class BinConverter
    {
        /// <summary>
        /// Host byte order, set once by the static constructor and read by every Little and Big
        /// branch below.
        /// </summary>
        private static bool isLittleEndian;
        static BinConverter()
        {
            isLittleEndian = BitConverter.IsLittleEndian;
        }

        /// <summary>
        /// Reads the same two bytes as ToInt16 and keeps the bit pattern, so big-endian bytes
        /// {0xFF, 0xFE} give -2 as a short and 65534 here.
        /// </summary>
        public static ushort ToUInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            return (ushort)ToInt16(data, startIndex, sourceEndian);
        }

        /// <summary>
        /// startIndex must leave two bytes in data; otherwise BitConverter or the array indexing
        /// throws.
        /// </summary>
        public static short ToInt16(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.ToInt16(data, startIndex);
                    // On a big-endian host the two bytes are copied in swapped order into a new
                    // array, so little-endian data {0x34, 0x12} yields 0x1234.
                    return BitConverter.ToInt16(new byte[2] { data[startIndex + 1], data[startIndex] }, 0);
                case Endian.Big:
                default:
                    // NetworkToHostOrder swaps bytes only on a little-endian host, so big-endian
                    // data {0x12, 0x34} yields 0x1234 on either kind of host.
                    return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, startIndex));
                case Endian.System:
                    return BitConverter.ToInt16(data, startIndex);
            }
        }

        public static uint ToUInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            return (uint)ToInt32(data, startIndex, sourceEndian);
        }

        public static int ToInt32(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.ToInt32(data, startIndex);
                    // The four bytes are reversed into a copy, so little-endian {0x78, 0x56, 0x34,
                    // 0x12} becomes 0x12345678 on a big-endian host.
                    return BitConverter.ToInt32(new byte[4] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] }, 0);
                case Endian.Big:
                default:
                    return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, startIndex));

                case Endian.System:
                    return BitConverter.ToInt32(data, startIndex);
            }
        }

        public static ulong ToUInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            return (ulong)ToInt64(data, startIndex, sourceEndian);
        }

        public static long ToInt64(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.ToInt64(data, startIndex);
                    // All eight bytes are reversed into a copy, in the same way as the 32-bit
                    // case.
                    return BitConverter.ToInt64(new byte[8] { data[startIndex + 7], data[startIndex + 6], data[startIndex + 5], data[startIndex + 4], data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] }, 0);
                case Endian.Big:
                default:
                    return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, startIndex));

                case Endian.System:
                    return BitConverter.ToInt64(data, startIndex);
            }
        }

        public static float ToSingle(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.ToSingle(data, startIndex);
                    return BitConverter.ToSingle(new byte[4] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] }, 0);
                case Endian.Big:
                default:
                    // IPAddress has no float overload of NetworkToHostOrder, so on a little-endian
                    // host the bytes are reversed by hand; big-endian {0x3F, 0x80, 0x00, 0x00}
                    // gives 1.0f.
                    if (isLittleEndian)
                    {
                        byte[] rev = new byte[4] { data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] };
                        return BitConverter.ToSingle(rev, 0);
                    }
                    else
                    {
                        return BitConverter.ToSingle(data, startIndex);
                    }

                case Endian.System:
                    return BitConverter.ToSingle(data, startIndex);
            }
        }

        public static double ToDouble(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            switch (sourceEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.ToDouble(data, startIndex);
                    return BitConverter.ToDouble(new byte[8] { data[startIndex + 7], data[startIndex + 6], data[startIndex + 5], data[startIndex + 4], data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] }, 0);
                case Endian.Big:
                default:
                    // Same manual reversal as ToSingle, over eight bytes; big-endian {0x3F, 0xF0,
                    // 0, 0, 0, 0, 0, 0} gives 1.0.
                    if (isLittleEndian)
                    {
                        byte[] rev = new byte[8] { data[startIndex + 7], data[startIndex + 6], data[startIndex + 5], data[startIndex + 4], data[startIndex + 3], data[startIndex + 2], data[startIndex + 1], data[startIndex] };
                        return BitConverter.ToDouble(rev, 0);
                    }
                    else
                    {
                        return BitConverter.ToDouble(data, startIndex);
                    }

                case Endian.System:
                    return BitConverter.ToDouble(data, startIndex);
            }
        }

        public static char ToChar(byte[] data, int startIndex, Endian sourceEndian = Endian.Big)
        {
            // The char is the 16-bit code unit read through ToInt16, so big-endian {0x00, 0x41}
            // gives 'A'.
            return (char)ToInt16(data, startIndex, sourceEndian);
        }

        public static bool ToBoolean(byte[] data, int startIndex)
        {
            // Reads a single byte, so byte order does not apply; any nonzero byte gives true.
            return BitConverter.ToBoolean(data, startIndex);
        }

        public static string ToUTF8String(byte[] data)
        {
            return ToUTF8String(data, 0, data.Length);
        }

        public static string ToUTF8String(byte[] data, int startIndex)
        {
            // Decodes everything from startIndex to the end of the array.
            return ToUTF8String(data, startIndex, data.Length - startIndex);
        }

        public static string ToUTF8String(byte[] data, int startIndex, int length)
        {
            // This encoder emits no byte order mark and does not throw on invalid bytes; malformed
            // sequences decode to replacement characters instead.
            UTF8Encoding utf8 = new UTF8Encoding(false, false);
            return utf8.GetString(data, startIndex, length);
        }

        public static byte[] GetBytes(string value)
        {
            UTF8Encoding utf8 = new UTF8Encoding(false, false);
            return utf8.GetBytes(value);
        }

        public static byte[] GetBytes(string value, int startIndex)
        {
            UTF8Encoding utf8 = new UTF8Encoding(false, false);
            // startIndex counts UTF-16 chars in the string, not bytes of the result; Substring
            // throws when it is past the string's length.
            return utf8.GetBytes(value.Substring(startIndex, value.Length - startIndex));
        }

        public static byte[] GetBytes(string value, int startIndex, int length)
        {
            UTF8Encoding utf8 = new UTF8Encoding(false, false);
            // startIndex and length select chars before encoding, so the returned array can be
            // longer than length when the text has non-ASCII characters.
            return utf8.GetBytes(value.Substring(startIndex, length));
        }

        public static byte[] GetBytes(bool value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] GetBytes(char value, Endian targetEndian = Endian.Big)
        {
            // Writes the char's 16-bit code unit, so 'A' in Big order gives {0x00, 0x41}.
            return GetBytes((short)value, targetEndian);
        }

        public static byte[] GetBytes(short value, Endian targetEndian = Endian.Big)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.GetBytes(value);
                    // On a big-endian host the host-order bytes are reversed into a new array with
                    // LINQ.
                    return BitConverter.GetBytes(value).Reverse().ToArray();
                case Endian.Big:
                default:
                    // HostToNetworkOrder puts the value into big-endian order, and BitConverter
                    // then writes it as stored, so 0x1234 gives {0x12, 0x34} on either kind of
                    // host.
                    return BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value));

                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        public static byte[] GetBytes(int value, Endian targetEndian = Endian.Big)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.GetBytes(value);
                    return BitConverter.GetBytes(value).Reverse().ToArray();
                case Endian.Big:
                default:
                    return BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value));

                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        public static byte[] GetBytes(long value, Endian targetEndian = Endian.Big)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.GetBytes(value);
                    return BitConverter.GetBytes(value).Reverse().ToArray();
                case Endian.Big:
                default:
                    return BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value));

                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        public static byte[] GetBytes(float value, Endian targetEndian = Endian.Big)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.GetBytes(value);
                    return BitConverter.GetBytes(value).Reverse().ToArray();
                case Endian.Big:
                default:

                    // As in ToSingle, float bytes are reversed by hand on a little-endian host, so
                    // 1.0f gives {0x3F, 0x80, 0x00, 0x00}.
                    if (isLittleEndian) return BitConverter.GetBytes(value).Reverse().ToArray();
                    return BitConverter.GetBytes(value);

                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        public static byte[] GetBytes(double value, Endian targetEndian = Endian.Big)
        {
            switch (targetEndian)
            {
                case Endian.Little:
                    if (isLittleEndian) return BitConverter.GetBytes(value);
                    return BitConverter.GetBytes(value).Reverse().ToArray();
                case Endian.Big:
                default:

                    if (isLittleEndian) return BitConverter.GetBytes(value).Reverse().ToArray();
                    return BitConverter.GetBytes(value);

                case Endian.System:
                    return BitConverter.GetBytes(value);
            }
        }

        public static byte[] GetBytes(ushort value, Endian targetEndian = Endian.Big)
        {
            // The cast keeps the bit pattern, so 65534 is written exactly as short -2 would be:
            // {0xFF, 0xFE} in Big order.
            return GetBytes((short)value, targetEndian);
        }

        public static byte[] GetBytes(uint value, Endian targetEndian = Endian.Big)
        {
            return GetBytes((int)value, targetEndian);
        }

        public static byte[] GetBytes(ulong value, Endian targetEndian = Endian.Big)
        {
            return GetBytes((long)value, targetEndian);
        }

        /// <summary>
        /// Exposes the cached host order, so callers can predict what Endian.System produces.
        /// </summary>
        public static bool IsLittleEndian { get { return isLittleEndian; } }
    }
}
