using System.Collections.Generic;

namespace OpenTypeDotNet.Tables
{
	/// <summary>
	/// GPOS lookup table.
	/// </summary>
	public class LookupTable
	{
		/// <summary>
		/// Lookup type.
		/// </summary>
		public ushort Type { get; set; }

		/// <summary>
		/// Bit fields indicating certain lookup features.
		/// </summary>
		public ushort Flags { get; set; }

		/// <summary>
		/// If this is true then bit 4 (useMarkFilteringSet) is on in the Flags field.
		/// </summary>
		public bool MarkFiltering { get; set; }

		/// <summary>
		/// If there is no mark filtering this is -1, otherwise the index referring to the mark filtering shet in the table.
		/// </summary>
		public int MarkFilteringSet { get; set; }

		/// <summary>
		/// GPOS subtables of this lookup.
		/// </summary>
		public List<PairAdjustment> Subtables { get; set; }

		/// <summary>
		/// Gets the kerning value as stored in this lookup table in GPOS.
		/// </summary>
		/// <param name="leftGlyph"></param>
		/// <param name="rightGlyph"></param>
		/// <returns></returns>
		public int GetKerningValue(int leftGlyph, int rightGlyph)
		{
			int subTableIndex = -1;

			int? kerningValue;
			// Subtables are tried in order and the first one that knows the pair wins. 0 means no
			// subtable covers the pair.
			while (++subTableIndex < Subtables.Count)
			{
				kerningValue = Subtables[subTableIndex].GetAdvance(leftGlyph, rightGlyph);
				if (kerningValue != null)
				{
					return kerningValue.Value;
				}
			}

			return 0;
		}
	}

	/// <summary>
	/// Base type for all pair adjustment types (i.e. all the format 1s, format 2s, ...)
	/// </summary>
	public abstract class PairAdjustment
	{
		/// <summary>
		/// Retrieves the x-advance value from the GPOS sub table.
		/// </summary>
		/// <param name="leftGlyph"></param>
		/// <param name="rightGlyph"></param>
		/// <returns></returns>
		public abstract int? GetAdvance(int leftGlyph, int rightGlyph);
	}

	/// <summary>
	/// Represents a GPOS PairAdjustment LookupType type 1.
	/// </summary>
	public class PairAdjustmentFormat1 : PairAdjustment
	{
		/// <summary>
		/// Glyph ID -> ( glyph ID -> x advance )
		/// </summary>
		public Dictionary<int, Dictionary<int, int>> PairSet { get; set; }

		public override int? GetAdvance(int leftGlyph, int rightGlyph)
		{
		    Dictionary<int, int> set;
		    int value;

            // null, not 0, signals a missing pair, so the caller moves on to the next subtable.
            if (PairSet.TryGetValue(leftGlyph, out set) && set.TryGetValue(rightGlyph, out value))
            {
				return value;
			}

			return null;
		}
	}

	/// <summary>
	/// Represents a GPOS PairAdjustment LookupType type 2.
	/// </summary> 
	public class PairAdjustmentFormat2 : PairAdjustment
	{
		/// <summary>
		/// Glyph IDs that are covered by this GPOS lookup.
		/// </summary>
		public HashSet<int> Covered { get; set; }

		/// <summary>
		/// Glyph ID -> class 1
		/// </summary>
		public ClassDefs ClassDefs1 { get; set; }

		/// <summary>
		/// Glyph ID-> class 2
		/// </summary>
		public ClassDefs ClassDefs2 { get; set; }

		/// <summary>
		/// Kerning values.
		/// </summary>
		public short[,] KerningMatrix { get; set; }

		public override int? GetAdvance(int leftGlyph, int rightGlyph)
		{
			// Coverage is checked only for the left glyph; the right glyph is constrained by its
			// class alone.
			if (!Covered.Contains(leftGlyph))
			{
				return null;
			}

			ushort? left;
		    ushort? right;
        
		    left = ClassDefs1.GetClass(leftGlyph);

		    right = ClassDefs2.GetClass(rightGlyph);

		    // A glyph outside either class definition yields no value.
		    if (left == null || right == null)
		    {
		        return null;
		    }

		    // Classes outside the matrix bounds also yield null rather than throwing.
		    if (left >= 0 && left <= KerningMatrix.GetUpperBound(0)
		        && right >= 0 && right <= KerningMatrix.GetUpperBound(1))
		    {
                return KerningMatrix[left.Value, right.Value];
            }
		    else
		    {
		        return null;
            }
        }
	}

	/// <summary>
	/// Base class used for both glyph class format 1 and 2.
	/// </summary>
	public abstract class ClassDefs
	{
		/// <summary>
		/// Get the glyph class that belongs to the glyph identified by ID (by index in maxp table).
		/// </summary>
		/// <param name="glyphID"></param>
		/// <returns></returns>
		public abstract ushort? GetClass(int glyphID);
	}

	/// <summary>
	/// Format for the glyph class.
	/// </summary>
	public class ClassDefsFormat1 : ClassDefs
	{
		public int StartGlyph { get; set; }

		public ushort[] Classes { get; set; }

		public override ushort? GetClass(int glyphID)
		{
			int test = glyphID - StartGlyph;

			// Example: StartGlyph 10 with three classes covers glyphs 10 to 12; glyph 13 gives
			// null.
			if (test < 0 || test >= Classes.Length)
			{
				return null;
			}
			
			return Classes[glyphID - StartGlyph];
		}
	}

	/// <summary>
	/// Format for the glyph class.
	/// </summary>
	public class ClassDefsFormat2 : ClassDefs
	{
		public ushort[] ClassValues { get; set; }

		public ushort[] StartGlyphs { get; set; }

		public ushort[] EndGlyphs { get; set; }

		public override ushort? GetClass(int glyphID)
		{
		    int min = 0;
			int max = StartGlyphs.Length - 1;
			// Binary search for the last range whose start is at or below glyphID. Requires
			// StartGlyphs in ascending order.
			while (min < max)
			{
				// Rounding mid up keeps min = mid from looping forever when max = min + 1.
				int mid = (min + max + 1) >> 1;
				if (glyphID < StartGlyphs[mid])
				{
					max = mid - 1;
				}
				else
				{
					min = mid;
				}
			}

			// A glyph that falls after its candidate range's end is in no range.
			if (StartGlyphs[min] <= glyphID && glyphID <= EndGlyphs[min])
			{
				return ClassValues[min];
			}

			return null;
		}
	}
}
