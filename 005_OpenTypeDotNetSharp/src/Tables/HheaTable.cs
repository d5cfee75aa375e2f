/*
 * Reads the horizontal header fields in file order from one Parser placed at start and returns
 * them as an HheaTable. Each read advances the parser by the size of its type, so the order of the
 * calls must match the table layout.
 */
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    /// <summary>
    /// Horizontal header.
    /// </summary>
    public class HheaTable : FontTable
    {
        /// <summary>
        /// Parse the hhea table.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static HheaTable Parse(BinaryData data, int start)
        {
            HheaTable ht = new HheaTable();
            Parser p = new Parser(data, start);

            ht.Version = p.ParseVersion();
            // Ascender, descender and line gap are signed shorts, so a descender can come back
            // negative.
            ht.Ascender = p.ParseShort();
            ht.Descender = p.ParseShort();
            ht.LineGap = p.ParseShort();
            ht.AdvanceWidthMax = p.ParseUShort();
            ht.MinLeftSideBearing = p.ParseShort();
            ht.MinRightSideBearing = p.ParseShort();
            ht.XMaxExtent = p.ParseShort();
            ht.CaretSlopeRise = p.ParseShort();
            ht.CaretSlopeRun = p.ParseShort();
            ht.CaretOffset = p.ParseShort();

            // Skip 4 reserved shorts. 4 x sizeof short = 8 bytes.
            p.RelativeOffset += 8;

            // These two fields are read only after the 8-byte skip, which puts the parser past the
            // reserved shorts.
            ht.MetricDataFormat = p.ParseShort();
            // Read as unsigned, so a count up to 65535 is kept without turning negative.
            ht.NumberOfHMetrics = p.ParseUShort();

            return ht;
        }

        public ushort NumberOfHMetrics { get; set; }

        public short MetricDataFormat { get; set; }

        public short CaretOffset { get; set; }

        public short CaretSlopeRun { get; set; }

        public short CaretSlopeRise { get; set; }

        public short XMaxExtent { get; set; }

        public short MinRightSideBearing { get; set; }

        public short MinLeftSideBearing { get; set; }

        public ushort AdvanceWidthMax { get; set; }

        public short LineGap { get; set; }

        public short Descender { get; set; }

        public short Ascender { get; set; }

        public double Version { get; set; }
    }
}
