/*
 * Reads a name table, keeping only records for platform 3, encoding 1, language 1033 (Windows,
 * Unicode BMP, US English under the OpenType standard) and exposing them by name key. Parse reads
 * the header, then walks every fixed-size record so the parser stays aligned, and decodes matching
 * strings from the storage area with direct reads that leave the parser position untouched. The
 * storage offset is Offset plus the ushort read next; C# evaluates the left operand first, so
 * Offset is taken before that ushort is consumed.
 */
using System;
using System.Collections.Generic;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    public enum NamingTable
    {
        copyright,
        fontFamily,
        fontSubfamily,
        uniqueID,
        fullName,
        version,
        postScriptName,
        trademark,
        manufacturer,
        designer,
        description,
        vendorURL,
        designerURL,
        licence,
        licenceURL,
        reserved,
        preferredFamily,
        preferredSubfamily,
        compatibleFullName,
        sampleText,
        postScriptFindFontName,
        wwsFamily,
        wwsSubfamily
    }

    public class NameTable : FontTable
    {
        /// <summary>
        /// Keys are NamingTable member names, such as "fontFamily", or "unknownN" for ids outside
        /// the enum.
        /// </summary>
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();

        public string this[string index]
        {
            get
            {
                string value;

                // A missing key yields null rather than throwing.
                return names.TryGetValue(index, out value) ? value : null;
            }
        }

        public string this[NamingTable index]
        {
            // Uses the enum member's name as the key, matching how Parse stores known ids.
            get { return this[index.ToString()]; }
        }

        #region Properties

        public ushort LangTagCount { get; set; }

        public ushort Format { get; set; }

        #endregion

        #region Methods

        public static NameTable Parse(BinaryData data, int start)
        {
            var table = new NameTable();
            var parser = new Parser(data, start);

            table.Format = parser.ParseUShort();
            var count = parser.ParseUShort();

            // An offset to strings storage, calculated from the start of the table.
            var storageOffset = parser.Offset + parser.ParseUShort();

            // Numbers unknown-id strings 1, 2, 3 in the order their matching records appear.
            var testCount = 0;

            for (var i = 0; i < count; i++)
            {
                var platformId = parser.ParseUShort();
                var platformEncodingId = parser.ParseUShort();
                var languageId = parser.ParseUShort();
                var nameId = parser.ParseUShort();
                NamingTable? name = null;

                // The cast to int is required because Enum.IsDefined throws when the value's type
                // differs from the enum's underlying type.
                if (Enum.IsDefined(typeof (NamingTable), (int) nameId))
                    name = (NamingTable) nameId;

                var length = parser.ParseUShort();
                var offset = parser.ParseUShort();

                // Records that fail this test still have all six fields consumed above, so the
                // next record starts in the right place.
                if (platformId == 3 && platformEncodingId == 1 && languageId == 1033)
                {
                    // Each UTF-16 code unit takes two bytes, so a length of 10 gives 5 chars; an
                    // odd length drops its last byte.
                    var n = length / 2;
                    var chars = new char[n];

                    for (var j = 0; j < n; j++)
                    {
                        // The 16-bit value is reinterpreted bit for bit as a char; surrogate pairs
                        // pass through as two chars.
                        chars[j] = (char) Parser.GetShort(data, storageOffset + offset);
                        offset += 2;
                    }

                    var name2 = new string(chars);

                    // A repeated name id overwrites the earlier string, so the last matching
                    // record wins.
                    if (name != null)
                        table.names[name.Value.ToString()] = name2;
                    else
                    {
                        testCount++;
                        table.names["unknown" + testCount] = name2;
                    }
                }
            }

            // Read only after the loop, because in format 1 the language-tag count follows the
            // whole record array.
            if (table.Format == 1)
                table.LangTagCount = parser.ParseUShort();

            return table;
        }

        #endregion
    }
}
