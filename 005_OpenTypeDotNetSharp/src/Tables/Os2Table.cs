/*
 * Reads the OS/2 metrics table by taking each field strictly in file order from one parser, so
 * moving any assignment in Parse shifts every field after it. The fixed part runs through
 * WinDescent. The version then decides how much more is read: version 1 and above add the two code
 * page words, and version 2 and above add Height, CapHeight, DefaultChar, BreakChar and
 * MaxContent. Properties that belong to a later version than the one read stay zero, and VendID
 * always holds four characters.
 */
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    public class Os2Table : FontTable
    {
        #region Properties

        /// <summary>
        /// Holds the max-context value, the last field this parser reads.
        /// </summary>
        public ushort MaxContent { get; set; }

        public ushort BreakChar { get; set; }

        public ushort DefaultChar { get; set; }

        public short CapHeight { get; set; }

        public short Height { get; set; }

        public uint CodePageRange1 { get; set; }

        public uint CodePageRange2 { get; set; }

        public ushort WinDescent { get; set; }

        public ushort WinAscent { get; set; }

        public short TypoLineGap { get; set; }

        public short TypoDescender { get; set; }

        public short TypoAscender { get; set; }

        public ushort LastCharIndex { get; set; }

        public ushort FirstCharIndex { get; set; }

        public ushort Selection { get; set; }

        public string VendID { get; set; }

        public uint UnicodeRange1 { get; set; }

        public uint UnicodeRange2 { get; set; }

        public uint UnicodeRange3 { get; set; }

        public uint UnicodeRange4 { get; set; }

        public byte[] Panose { get; set; }

        public short FamilyClass { get; set; }

        public short StrikeoutPosition { get; set; }

        public short StrikeoutSize { get; set; }

        public short SuperscriptYOffset { get; set; }

        public short SuperscriptXOffset { get; set; }

        public short SuperscriptYSize { get; set; }

        public short SuperscriptXSize { get; set; }

        public short SubscriptYOffset { get; set; }

        public short SubscriptXOffset { get; set; }

        public short SubscriptXSize { get; set; }

        public short SubscriptYSize { get; set; }

        public ushort Type { get; set; }

        public ushort WidthClass { get; set; }

        public ushort WeightClass { get; set; }

        public short AvgCharWidth { get; set; }

        public ushort Version { get; set; }

        #endregion

        #region Methods

        public static Os2Table Parse(BinaryData data, int start)
        {
            var table = new Os2Table();
            var parser = new Parser(data, start);
            table.Version = parser.ParseUShort();
            table.AvgCharWidth = parser.ParseShort();
            table.WeightClass = parser.ParseUShort();
            table.WidthClass = parser.ParseUShort();
            table.Type = parser.ParseUShort();
            table.SubscriptXSize = parser.ParseShort();
            table.SubscriptYSize = parser.ParseShort();
            table.SubscriptXOffset = parser.ParseShort();
            table.SubscriptYOffset = parser.ParseShort();
            table.SuperscriptXSize = parser.ParseShort();
            table.SuperscriptYSize = parser.ParseShort();
            table.SuperscriptXOffset = parser.ParseShort();
            table.SuperscriptYOffset = parser.ParseShort();
            table.StrikeoutSize = parser.ParseShort();
            table.StrikeoutPosition = parser.ParseShort();
            table.FamilyClass = parser.ParseShort();
            // The PANOSE classification is a fixed ten bytes, copied one at a time.
            table.Panose = new byte[10];

            for (var i = 0; i < 10; i++)
            {
                table.Panose[i] = parser.ParseByte();
            }

            // Four 32-bit words follow; ULong is four bytes here, as TypeOffsets records.
            table.UnicodeRange1 = parser.ParseULong();
            table.UnicodeRange2 = parser.ParseULong();
            table.UnicodeRange3 = parser.ParseULong();
            table.UnicodeRange4 = parser.ParseULong();

            // Each of the four tag bytes is widened directly to a char, so byte 0x41 becomes 'A'
            // with no text decoding involved.
            table.VendID = new string(new[]
                {
                    (char) parser.ParseByte(),
                    (char) parser.ParseByte(),
                    (char) parser.ParseByte(),
                    (char) parser.ParseByte()
                });

            table.Selection = parser.ParseUShort();
            table.FirstCharIndex = parser.ParseUShort();
            table.LastCharIndex = parser.ParseUShort();
            table.TypoAscender = parser.ParseShort();
            table.TypoDescender = parser.ParseShort();
            table.TypoLineGap = parser.ParseShort();
            table.WinAscent = parser.ParseUShort();
            table.WinDescent = parser.ParseUShort();

            // The test uses >= so that tables of version 2 or higher also get the code page words,
            // which come before the version 2 fields.
            if (table.Version >= 1)
            {
                table.CodePageRange1 = parser.ParseULong();
                table.CodePageRange2 = parser.ParseULong();
            }

            // Reached only after the code page words have been consumed, which keeps the parser
            // aligned for these five fields.
            if (table.Version >= 2)
            {
                table.Height = parser.ParseShort();
                table.CapHeight = parser.ParseShort();
                table.DefaultChar = parser.ParseUShort();
                table.BreakChar = parser.ParseUShort();
                table.MaxContent = parser.ParseUShort();
            }

            // For versions above 2, any bytes after MaxContent are left unread.
            return table;
        }

        #endregion
    }
}
