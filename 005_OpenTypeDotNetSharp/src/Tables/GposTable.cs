using OpenTypeDotNet.Binary;
using System.Collections.Generic;
using System;

namespace OpenTypeDotNet.Tables
{
	/// <summary>
	/// Represents the GPOS font table (glyph positioning data).
	/// </summary>
	public class GposTable : FontTable
	{
		/// <summary>
		/// Parse a tag-to-offset mapping table. Used in different parts of GPOS.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public static Dictionary<string, int> ParseTaggedListTable(BinaryData data, int start)
		{
		    // Keys are tags, so a repeated tag keeps the offset of its last record.
		    Dictionary<string, int> map = new Dictionary<string, int>();
			Parser p = new Parser(data, start);

			// number of items.
			short count = p.ParseShort();

			// name + offset pair.
			for (int i = 0; i < count; i++)
			{
			    var name = p.ParseTag();
			    // Offsets are relative to the start of this list table.
			    int offset = p.ParseUShort();
			    map[name] = offset;
			}

			return map;
		}

		/// <summary>
		/// Parses coverage table (used in Lookups).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public static List<ushort?> ParseCoverageTable(BinaryData data, int start)
		{
			Parser p = new Parser(data, start);

			ushort coverageFormat = p.ParseUShort();
			// In format 1 this field is the glyph count, in format 2 the range count.
			ushort rangeCount = p.ParseUShort();

			/**
				 * Coverage Format 1
				 * These are the actual IDs of the glyphs.
				 * 
				 * coverageFormat    = uint16
				 * glyphCount        = uint16
				 * glyphArray        = uint16 [glyphCount]
				 */
			if (coverageFormat == 1)
			{
				List<ushort?> glyphs = new List<ushort?>();
			    var allGlyphs = p.ParseUShortList(rangeCount);
			    foreach (var g in allGlyphs)
			    {
			        glyphs.Add(g);
			    }
			    return glyphs;
			}

			/**
				 * Coverage Format 2
				 * Maps a glyph ID to the array of pairAdjustments.
				 * 
				 * coverageFormat    = uint16
				 * rangeCount        = uint16
				 * rangeRecords      = rangeRecord [rangeCount]
				 * 
				 * rangeRecord       = startGlyphID - uint16
				 *                     endGlyphID   - uint16
				 *                     startCoverageIndex - uint16 (the IDs in the GPOS table are 0, 1, 2... N)
				 * 
				 */
			else if (coverageFormat == 2)
			{
				List<ushort?> glyphs = new List<ushort?>();

				// Entries are placed by coverage index. Indices no range supplies stay null, so
				// callers must allow nulls.
				while (rangeCount-- > 0)
				{
					ushort startGlyphID = p.ParseUShort();
					ushort endGlyphID = p.ParseUShort();
					ushort startCoverageIndex = p.ParseUShort();

					for (int i = startGlyphID; i <= endGlyphID; i++)
					{
						while (startCoverageIndex >= glyphs.Count)
						{
							glyphs.Add(null);
						}

						glyphs[startCoverageIndex++] = (ushort)i;
					}
				}

				return glyphs;
			}

			// Unknown coverage formats return null.
			return null;
		}

		public static ClassDefs ParseClassDefTable(BinaryData data, int start)
		{
			Parser p = new Parser(data, start);
			ushort format = p.ParseUShort();
			if (format == 1)
			{
				ushort startGlyph = p.ParseUShort();
				ushort glyphCount = p.ParseUShort();
				ushort[] classValueArray = p.ParseUShortList(glyphCount);
				// Format 1 gives classes for consecutive glyphs beginning at startGlyph.
				return new ClassDefsFormat1 { StartGlyph = startGlyph, Classes = classValueArray };
			}
			else if (format == 2)
			{
				ushort classRangeCount = p.ParseUShort();
				ushort[] startGlyphIDs = new ushort[classRangeCount];
				ushort[] endGlyphIDs = new ushort[classRangeCount];
				ushort[] classValues = new ushort[classRangeCount];
                int i;
                for (i = 0; i < classRangeCount; i++)
				{
					startGlyphIDs[i] = p.ParseUShort();
					endGlyphIDs[i] = p.ParseUShort();
					classValues[i] = p.ParseUShort();
				}
				return new ClassDefsFormat2 { StartGlyphs = startGlyphIDs, EndGlyphs = endGlyphIDs, ClassValues = classValues };
			}

			// Unknown class definition formats return null.
			return null;
		}

		private static short ParseValueRecordXAdvance(Parser p, ushort valueFormat)
		{
			short xAdvance = 0;
			// One 16-bit field is read for each set bit among the low eight. Only bit 2 (x
			// advance) is kept, but the others must still be read to stay aligned. Example: format
			// 0x0005 reads two shorts and returns the second.
			for (int bit = 0; bit < 8; bit++)
			{
				if ((valueFormat & (1 << bit)) != 0)
				{
					short value = p.ParseShort();
					if (bit == 2)
					{
						xAdvance = value;
					}
				}
			}
			return xAdvance;
		}

		/// <summary>
		/// Parses a pair adjustment sub table.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public static PairAdjustment ParsePairPosSubTable(BinaryData data, int start)
		{
			Parser p = new Parser(data, start);

			/**
			 * Common header
			 * posFormat     = uint16
			 * coverageOffset   = Offset16
			 * valueFormat1   = ValueFormat
			 * valueFormat2   = ValueFormat
			 */
			ushort posFormat = p.ParseUShort();
			ushort coverageOffset = p.ParseUShort();

			// Coverage offsets are relative to the start of the subtable.
			List<ushort?> covered = ParseCoverageTable(data, start + coverageOffset);

			ushort valueFormat1 = p.ParseUShort();
			ushort valueFormat2 = p.ParseUShort();

		    Dictionary<int, Dictionary<int, int>> rightToLeft = new Dictionary<int, Dictionary<int, int>>();

			if (posFormat == 1)
			{
				/**
				 * Format 1
				 * pairSetCount     = uint16
				 * pairSetOffsets[pairSetCount]   = Offset16
				 * pairSetTables[pairSetCount]    = [PairSetTable functions]
                     
				 */

				ushort pairSetCount = p.ParseUShort();
				Dictionary<int, Dictionary<int, int>> pairSet = new Dictionary<int, Dictionary<int, int>>();

				ushort[] pairSetOffsets = p.ParseOffset16List(pairSetCount);

				// iterate over pairSetOffsets. This could have been a <code>while (pairSetCount-- > 0)</code> loop too...
				for (int i = 0; i < pairSetCount; i++)
				{
					ushort pairSetOffset = pairSetOffsets[i];

					Dictionary<int, int> setAdvMap;
                    rightToLeft.TryGetValue(pairSetOffset, out setAdvMap);
                    if (setAdvMap == null)
                    {
                        setAdvMap = new Dictionary<int, int>();
                        // Pair set offsets are relative to the subtable start.
                        p.RelativeOffset = pairSetOffset;
                        var pairValueCount = p.ParseUShort();
                        while (pairValueCount-- > 0)
                        {
                            ushort secondGlyph = p.ParseUShort();

                            short xAdvance = ParseValueRecordXAdvance(p, valueFormat1);
                            // The second glyph's value record is read only to advance the parser.
                            ParseValueRecordXAdvance(p, valueFormat2);

                            setAdvMap[secondGlyph] = xAdvance;
                        }
                    }
                    // The i-th pair set belongs to the i-th covered glyph.
                    pairSet[covered[i].Value] = setAdvMap;
                }

				return new PairAdjustmentFormat1 { PairSet = pairSet };
			}
			else if (posFormat == 2)
			{
				/**
				 * Format2
				 * classDef1Offset   = Offset16
				 * classDef2Offset   = Offset16
				 * class1Count       = uint16
				 * class2Count       = uint16
				 * class1Records     = Class1Record [class1Count]
				 * 
				 * Class1Record      = class2Records = Class2Record [class2Count]
				 *                     Class2Record    = valueRecord1  = ValueRecord (fields determined by valueFormat1)
				 *                                       valueRecord2  = ValueRecord (fields determined by valueFormat2)
				 */

				ushort classDef1Offset = p.ParseUShort();
				ushort classDef2Offset = p.ParseUShort();

				ushort class1Count = p.ParseUShort();
				ushort class2Count = p.ParseUShort();

				ClassDefs classDef1 = ParseClassDefTable(data, start + classDef1Offset);
				ClassDefs classDef2 = ParseClassDefTable(data, start + classDef2Offset);
				// The class records are stored row by row: class1Count rows of class2Count
				// entries.
				short[,] kerningMatrix = new short[class1Count, class2Count];

				for (int i = 0; i < class1Count; i++)
				{
					for (int j = 0; j < class2Count; j++)
					{
						short advance = ParseValueRecordXAdvance(p, valueFormat1);
						ParseValueRecordXAdvance(p, valueFormat2);

						kerningMatrix[i, j] = advance;
					}
				}

				// Coverage gaps (null entries) are skipped; only real glyph ids enter the set.
				HashSet<int> covHash = new HashSet<int>();
				for (int i = 0; i < covered.Count; i++)
				{
					if (covered[i] != null)
					{
						covHash.Add(covered[i].Value);
					}
				}

				return new PairAdjustmentFormat2 { ClassDefs1 = classDef1, ClassDefs2 = classDef2, Covered = covHash, KerningMatrix = kerningMatrix };
			}

			return null;
		}

		/// <summary>
		/// Parses the lookup table.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public static LookupTable ParseLookupTable(BinaryData data, int start)
		{
			Parser p = new Parser(data, start);

			ushort lookupType = p.ParseUShort();
			ushort flags = p.ParseUShort();
			bool markFilteringBit = ((flags & 16) != 0);
			ushort subTableCount = p.ParseUShort();
			ushort[] subTableOffsets = p.ParseOffset16List(subTableCount);

			LookupTable lt = new LookupTable
				{
					Type = lookupType,
					Flags = flags,
					MarkFiltering = markFilteringBit,
					MarkFilteringSet = markFilteringBit ? p.ParseUShort() : -1,
					Subtables = new List<PairAdjustment>()
				};

			// Only pair adjustment lookups (type 2) get parsed subtables; other types keep an
			// empty list.
			if (lookupType == 2)
			{
				for (int i = 0; i < subTableCount; i++)
				{
					lt.Subtables.Add(ParsePairPosSubTable(data, start + subTableOffsets[i]));
				}
			}

			return lt;
		}

		/// <summary>
		/// Property to store the lookup tables in.
		/// </summary>
		public List<LookupTable> LookupTables { get; set; }

		/// <summary>
		/// Parses the GPOS table.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <param name="font"></param>
		/// <returns></returns>
		public static GposTable Parse(BinaryData data, int start, Font font)
		{
		    var gpos = new GposTable {LookupTables = new List<LookupTable>()};
		    Parser p = new Parser(data, start);

			// Version is read as a 16.16 fixed number, so only major version 1 is accepted.
			double version = p.ParseFixed();

			Check.Argument(version >= 1.0 && version < 2.0, "Unsupported GPOS table version.");

			// The script and feature list offsets are read here. Removing these calls would leave
			// the parser short of the lookup list offset.
			ParseTaggedListTable(data, start + p.ParseUShort());
			ParseTaggedListTable(data, start + p.ParseUShort());

			ushort lookupListOffset = p.ParseUShort();

			// Moves the parser to the lookup list, measured from the table start.
			p.RelativeOffset = lookupListOffset;

			ushort lookupCount = p.ParseUShort();
			ushort[] lookupOffsets = p.ParseOffset16List(lookupCount);

			// Lookup offsets are relative to the lookup list, not to the GPOS table.
			int lookupStart = start + lookupListOffset;
			for (int i = 0; i < lookupCount; i++)
			{
				LookupTable lt = ParseLookupTable(data, lookupStart + lookupOffsets[i]);

				// Only the first pair adjustment lookup becomes the kerning source; later ones are
				// skipped and not stored.
				if (lt.Type == 2 && font.GetGposKerningValueFunction == null)
				{
					font.GetGposKerningValueFunction = lt.GetKerningValue;
					gpos.LookupTables.Add(lt);
				}
			}

			return gpos;
		}
	}
}
