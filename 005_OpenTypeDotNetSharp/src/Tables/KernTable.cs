using System.Collections.Generic;
using OpenTypeDotNet.Binary;

namespace OpenTypeDotNet.Tables
{
	/// <summary>
	/// This class represents the kerning data of a typeface. 
	/// This helps with positioning characters by increasing or decreasing spacing between those. That is in fact its only purpose.
	/// </summary>
	public class KernTable : FontTable
	{
		private Dictionary<string, short> pairs = new Dictionary<string, short>();

		/// <summary>
		/// Parses the kerning table.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		public static KernTable Parse(BinaryData data, int start)
		{
			KernTable kt = new KernTable ();
			Parser p = new Parser (data, start);

			kt.TableVersion = p.ParseUShort ();
            // Only version 0 headers are accepted, and only the first subtable is read.
            Check.Argument(kt.TableVersion == 0, "Unsupported kern table version.");
			kt.TableCount = p.ParseUShort ();

            kt.SubtableVersion = p.ParseUShort ();
            Check.Argument(kt.SubtableVersion == 0, "Unsupported kern table version.");
            p.Skip (2, 2);
			kt.PairCount = p.ParseUShort ();
            p.Skip (2, 3);

			// A repeated pair keeps its last value.
			for (int i = 0; i < kt.PairCount; i++)
			{
				ushort left = p.ParseUShort ();
				ushort right = p.ParseUShort ();
				short value = p.ParseShort ();

				// Memory overhead doesnt matter, were talking a couple of KBs max.
				kt.pairs[left.ToString() + "," + right.ToString()] = value;
			}

			return kt;
		}

		/// <summary>
		/// Looks pairs up by the same "left,right" string key. Returns 0 for pairs not in the
		/// table.
		/// </summary>
		public int this[int leftIndex, int rightIndex]
		{
			get
			{
				short kerningValue;
				if (pairs.TryGetValue(leftIndex.ToString() + "," + rightIndex.ToString(), out kerningValue))
				{
					return kerningValue;
				}
				return 0;
			}
		}

		public ushort PairCount
		{
			get;
			set;
		}

		public ushort SubtableVersion
		{
			get;
			set;
		}

		public ushort TableCount
		{
			get;
			set;
		}

		public ushort TableVersion
		{
			get;
			set;
		}
	}
}
