using OpenTypeDotNet.Binary;
using System.Collections.Generic;

namespace OpenTypeDotNet.Tables
{
	/// <summary>
	/// Represents the loca font table, that is the glyph index.
	/// </summary>
	public class LocaTable : FontTable
	{
		private List<uint> glyphOffsets;

		/// <summary>
		/// Get a glyph by its index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public uint this[int index]
		{
			get { return glyphOffsets[index]; }
		}

		/// <summary>
		/// Number of glyphs in the glyf table.
		/// </summary>
		public int Count
		{
			get
			{
				if (glyphOffsets == null)
				{
					return 0;
				}
				else
				{
					return glyphOffsets.Count;
				}
			}
		}

        /// <summary>
        /// Parses the loca table into an instance of this class.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="numGlyphs"></param>
        /// <param name="shortVersion"></param>
        /// <returns></returns>
        public static LocaTable Parse(BinaryData data, int start, int numGlyphs, bool shortVersion)
        {
            Parser p = new Parser(data, start);
            LocaTable lt = new LocaTable();
            // Holds numGlyphs + 1 offsets, so each glyph's length is the next offset minus its
            // own.
            lt.glyphOffsets = new List<uint>(numGlyphs);

            for (int i = 0; i < numGlyphs + 1; i++)
            {
                // Short offsets are stored halved, e.g. a stored 16 is byte offset 32. Doubling a
                // 16-bit value always fits in a uint.
                uint value = (shortVersion ? p.ParseUShort() : p.ParseULong());
                if (shortVersion)
                {
                    // Short offsets are stored divided by two.
                    value *= 2;
                }
                lt.glyphOffsets.Add(value);
            }

            return lt;
        }
    }
}
