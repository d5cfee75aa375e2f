using System.Collections.Generic;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
    /// <summary>
    /// Horizontal metrics table.
    /// </summary>
    public class HmtxTable : FontTable
    {
		/// <summary>
		/// Parse the htmx table.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <param name="numMetrics"></param>
		/// <param name="numGlyphs"></param>
		/// <param name="glyphs"></param>
		/// <returns></returns>
		public static HmtxTable Parse(BinaryData data, int start, int numMetrics, int numGlyphs, List<Glyph> glyphs)
		{
			HmtxTable mt = new HmtxTable();
			Parser p = new Parser(data, start);

			ushort advanceWidth = 0;
			short lsb = 0;

			// Precondition: glyphs holds at least numGlyphs entries.
			for (int i = 0; i < numGlyphs; i++)
			{
				// You get less metric for trailing glyphs that all have the same advance with.
				if (i < numMetrics)
				{
					// hMetric array entry i.
					advanceWidth = p.ParseUShort();
					lsb = p.ParseShort();
				}

				// Glyphs past numMetrics reuse the last advance width and left side bearing that
				// were read.
				Glyph g = glyphs[i];
				g.AdvanceWidth = advanceWidth;
				g.LeftSideBearing = lsb;
			}

			return mt;
		}
    }
}
