using System.Text;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet
{
    /// <summary>
    /// Reads big-endian OpenType data types from a table that starts at Offset.
    /// Each Parse call reads at Offset + RelativeOffset and moves RelativeOffset past the value.
    /// </summary>
    public class Parser
    {
        private readonly BinaryData data;

        public Parser(BinaryData data, int offset)
        {
            this.data = data;
            Offset = offset;
        }

        /// <summary>
        /// Start of the table in the data.
        /// </summary>
        public int Offset { get; private set; }

        /// <summary>
        /// Position of the next value, from the start of the table.
        /// </summary>
        public int RelativeOffset { get; set; }

        private int Position
        {
            get { return Offset + RelativeOffset; }
        }

        public static byte GetByte(BinaryData data, int offset)
        {
            return data[offset];
        }

        public static ushort GetUShort(BinaryData data, int offset)
        {
            return (ushort) ((data[offset] << 8) | data[offset + 1]);
        }

        public static short GetShort(BinaryData data, int offset)
        {
            return (short) GetUShort(data, offset);
        }

        public static uint GetULong(BinaryData data, int offset)
        {
            return ((uint) GetUShort(data, offset) << 16) | GetUShort(data, offset + 2);
        }

        /// <summary>
        /// A 4-character tag such as "glyf".
        /// </summary>
        public static string GetTag(BinaryData data, int offset)
        {
            var chars = new char[TypeOffsets.Tag];

            for (var i = 0; i < chars.Length; i++)
            {
                chars[i] = (char) data[offset + i];
            }

            return new string(chars);
        }

        public byte ParseByte()
        {
            var value = GetByte(data, Position);
            RelativeOffset += TypeOffsets.Byte;
            return value;
        }

        /// <summary>
        /// A signed byte.
        /// </summary>
        public sbyte ParseChar()
        {
            return (sbyte) ParseByte();
        }

        public ushort ParseUShort()
        {
            var value = GetUShort(data, Position);
            RelativeOffset += TypeOffsets.UShort;
            return value;
        }

        public short ParseShort()
        {
            var value = GetShort(data, Position);
            RelativeOffset += TypeOffsets.Short;
            return value;
        }

        public uint ParseULong()
        {
            var value = GetULong(data, Position);
            RelativeOffset += TypeOffsets.ULong;
            return value;
        }

        /// <summary>
        /// A 16.16 fixed-point number.
        /// </summary>
        public double ParseFixed()
        {
            var value = GetShort(data, Position) + GetUShort(data, Position + 2) / 65536.0;
            RelativeOffset += TypeOffsets.Fixed;
            return value;
        }

        /// <summary>
        /// A table version such as 0x00010000 (1.0) or 0x00025000 (2.5).
        /// </summary>
        public double ParseVersion()
        {
            var major = GetUShort(data, Position);
            var minor = GetUShort(data, Position + 2);
            RelativeOffset += TypeOffsets.Fixed;
            return major + minor / 0x1000 / 10.0;
        }

        /// <summary>
        /// A 2.14 fixed-point number.
        /// </summary>
        public double ParseF2Dot14()
        {
            return ParseShort() / 16384.0;
        }

        /// <summary>
        /// Seconds since 1904-01-01.
        /// </summary>
        public long ParseLongDate()
        {
            var value = ((long) GetULong(data, Position) << 32) | GetULong(data, Position + 4);
            RelativeOffset += TypeOffsets.LongDateTime;
            return value;
        }

        public string ParseTag()
        {
            var value = GetTag(data, Position);
            RelativeOffset += TypeOffsets.Tag;
            return value;
        }

        /// <summary>
        /// A string of one byte per character.
        /// </summary>
        public string ParseString(int length)
        {
            var builder = new StringBuilder(length);

            for (var i = 0; i < length; i++)
            {
                builder.Append((char) ParseByte());
            }

            return builder.ToString();
        }

        public ushort[] ParseUShortList(int count)
        {
            var values = new ushort[count];

            for (var i = 0; i < count; i++)
            {
                values[i] = ParseUShort();
            }

            return values;
        }

        public ushort[] ParseOffset16List(int count)
        {
            return ParseUShortList(count);
        }

        /// <summary>
        /// Skip a number of values of a size from <see cref="TypeOffsets"/>.
        /// </summary>
        public void Skip(int typeSize, int amount)
        {
            RelativeOffset += typeSize * amount;
        }
    }
}
