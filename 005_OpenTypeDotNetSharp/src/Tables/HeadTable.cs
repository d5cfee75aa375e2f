/*
 * Reads the font header fields in file order from one Parser placed at start, checks the magic
 * number partway through, and returns them as a HeadTable. Each Parse call advances the parser
 * past the value it reads. The order of these reads must therefore match the table layout exactly,
 * and moving one read shifts every field after it.
 */
using OpenTypeDotNet.Binary;
using System;

namespace OpenTypeDotNet.Tables
{
    /// <summary>
    /// Font header table.
    /// </summary>
    public class HeadTable : FontTable
    {
        /// <summary>
        /// Parses the font header table.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static HeadTable Parse(BinaryData data, int start)
        {
            HeadTable ht = new HeadTable();
            Parser p = new Parser(data, start);

            ht.Version = p.ParseVersion();
            // Rounded to three decimals: a parsed 1.00049 becomes 1000.49 after scaling, rounds to
            // 1000 and gives 1.0.
            ht.FontRevision = Math.Round(p.ParseFixed() * 1000) / 1000;
            ht.CheckSumAdjustment = p.ParseULong();
            ht.MagicNumber = p.ParseULong();

            // The check comes after the first four fields and before the rest, so a header with
            // another value fails here before any later field is read.
            Check.Argument(ht.MagicNumber == 0x5F0F3CF5, "Font header has wrong magic number.");

            ht.Flags = p.ParseUShort();
            ht.UnitsPerEm = p.ParseUShort();
            // Both dates are kept as the long values ParseLongDate returns, with no conversion.
            ht.Created = p.ParseLongDate();
            ht.Modified = p.ParseLongDate();
            ht.XMin = p.ParseShort();
            ht.YMin = p.ParseShort();
            ht.XMax = p.ParseShort();
            ht.YMax = p.ParseShort();
            ht.MacStyle = p.ParseUShort();
            ht.LowestRecPPEM = p.ParseUShort();
            ht.FontDirectionHint = p.ParseShort();
            ht.IndexToLocFormat = p.ParseShort();
            ht.GlyphDataFormat = p.ParseShort();

            return ht;
        }

        public short GlyphDataFormat { get; set; }

        public short IndexToLocFormat { get; set; }

        public short FontDirectionHint { get; set; }

        public ushort LowestRecPPEM { get; set; }

        public ushort MacStyle { get; set; }

        public short XMin { get; set; }

        public short YMin { get; set; }

        public short XMax { get; set; }

        public short YMax { get; set; }

        public long Modified { get; set; }

        public long Created { get; set; }

        public ushort UnitsPerEm { get; set; }

        public ushort Flags { get; set; }

        public uint MagicNumber { get; set; }

        public uint CheckSumAdjustment { get; set; }

        public double FontRevision { get; set; }

        public double Version { get; set; }
    }
}
