/*
 * Reads the PostScript table: fixed header fields, then glyph-name data chosen by version. Version
 * 1 copies the standard name list, version 2 reads a per-glyph index array followed by
 * length-prefixed names, and version 2.5 reads one signed offset per glyph. With any other
 * version, Names, GlyphNameIndex and Offset stay null.
 */
using System.Collections.Generic;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    public class PostTable : FontTable
    {
        #region Properties

        public double Version { get; set; }

        public double ItalicAngle { get; set; }

        public int UnderlinePosition { get; set; }

        public int UnderlineThickness { get; set; }

        public uint IsFixedPitch { get; set; }

        public uint MinMemType42 { get; set; }

        public uint MaxMemType42 { get; set; }

        public uint MinMemType1 { get; set; }

        public uint MaxMemType1 { get; set; }


        public List<string> Names { get; set; }

        #endregion

        #region Fields

        public int NumberOfGlyphs { get; set; }

        public int[] GlyphNameIndex { get; set; }

        public sbyte[] Offset { get; set; }

        #endregion

        #region Methods

        public static PostTable Parse(BinaryData data, int start)
        {
            var parser = new Parser(data, start);
            var table = new PostTable();
            table.Version = parser.ParseVersion();
            // Italic angle is a Fixed value in degrees, unlike the integer underline fields.
            table.ItalicAngle = parser.ParseFixed();
            table.UnderlinePosition = parser.ParseShort();
            table.UnderlineThickness = parser.ParseShort();
            table.IsFixedPitch = parser.ParseULong();
            table.MinMemType42 = parser.ParseULong();
            table.MaxMemType42 = parser.ParseULong();
            table.MinMemType1 = parser.ParseULong();
            table.MaxMemType1 = parser.ParseULong();

            // Version 1 gets its own copy of the standard list, so changing Names leaves
            // Encoding.StandardNames untouched.
            if (table.Version == 1)
                table.Names = new List<string>(Encoding.StandardNames);
            else if (table.Version == 2)
            {
                table.NumberOfGlyphs = parser.ParseUShort();
                // The name-index array must be read in full first, because the name strings follow
                // it in the data.
                table.GlyphNameIndex = new int[table.NumberOfGlyphs];

                for (var i = 0; i < table.NumberOfGlyphs; i++)
                {
                    table.GlyphNameIndex[i] = parser.ParseUShort();
                }

                table.Names = new List<string>();

                // One string is read for each glyph whose index is at or above the standard list
                // size. With 258 standard names, indices 3, 258 and 259 give two reads, so Names
                // holds only the custom names, in glyph order.
                for (var i = 0; i < table.NumberOfGlyphs; i++)
                {
                    if (table.GlyphNameIndex[i] >= Encoding.StandardNames.Count)
                    {
                        // Each custom name is stored as a one-byte length followed by that many
                        // bytes.
                        var len = parser.ParseChar();
                        table.Names.Add(parser.ParseString(len));
                    }
                }
            }
            else if (table.Version == 2.5)
            {
                table.NumberOfGlyphs = parser.ParseUShort();
                // Version 2.5 stores one signed byte per glyph and no name strings.
                table.Offset = new sbyte[table.NumberOfGlyphs];

                for (var i = 0; i < table.NumberOfGlyphs; i++)
                {
                    table.Offset[i] = parser.ParseChar();
                }
            }

            // Fields that the chosen version does not use keep their default values.
            return table;
        }

        #endregion
    }
}
