/*
 * Reads the maximum-profile table from font bytes into a plain object. The version and glyph count
 * are always read, and the thirteen limit fields are read only when the version equals exactly 1.
 * Every field comes from one sequential parser, so the assignments in Parse must keep their file
 * order; reordering them would shift each later value.
 */
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    public class MaxpTable : FontTable
    {
        #region Properties

        public ushort MaxComponentDepth { get; set; }

        public ushort MaxComponentElements { get; set; }

        public ushort MaxSizeOfInstructions { get; set; }

        public ushort MaxStackElements { get; set; }

        public ushort MaxInstructionDefs { get; set; }

        public ushort MaxFunctionDefs { get; set; }

        public ushort MaxStorage { get; set; }

        public ushort MaxTwilightPoints { get; set; }

        public ushort MaxZones { get; set; }

        public ushort MaxCompositeContours { get; set; }

        public ushort MaxCompositePoints { get; set; }

        public ushort MaxContours { get; set; }

        public ushort MaxPoints { get; set; }

        /// <summary>
        /// Held as int although it comes from an unsigned 16-bit read, so it ranges from 0 to 65535
        /// and never goes negative.
        /// </summary>
        public int NumGlyphs { get; set; }

        public double Version { get; set; }

        #endregion

        #region Methods

        public static MaxpTable Parse(BinaryData data, int start)
        {
            var table = new MaxpTable();
            var parser = new Parser(data, start);
            table.Version = parser.ParseVersion();
            table.NumGlyphs = parser.ParseUShort();

            // Any other version, such as one read as 0.5, stops right after NumGlyphs and leaves
            // every limit property at zero.
            if (table.Version == 1)
            {
                table.MaxPoints = parser.ParseUShort();
                table.MaxContours = parser.ParseUShort();
                table.MaxCompositePoints = parser.ParseUShort();
                table.MaxCompositeContours = parser.ParseUShort();
                table.MaxZones = parser.ParseUShort();
                table.MaxTwilightPoints = parser.ParseUShort();
                table.MaxStorage = parser.ParseUShort();
                table.MaxFunctionDefs = parser.ParseUShort();
                table.MaxInstructionDefs = parser.ParseUShort();
                table.MaxStackElements = parser.ParseUShort();
                table.MaxSizeOfInstructions = parser.ParseUShort();
                table.MaxComponentElements = parser.ParseUShort();
                table.MaxComponentDepth = parser.ParseUShort();
            }

            return table;
        }

        #endregion
    }
}
