/*
 * Maps curse severities to display names and moves between severities. GetCurseName picks one of
 * four names from the list for the given severity. Random picks any defined severity except None,
 * and Increase raises a severity one step, stopping at Severe. The name lists are the only shared
 * state and are never modified here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Galsavel.Framework;
using Newtonsoft.Json.Linq;


namespace MidBoss.Items
{
	public static class CurseSeverityExtensions
	{
		public static readonly List<string> MildCurseNames = new List<string>
		{
			"Hexed", "Odious", "Jinxed", "Haunted" 
		};
		public static readonly List<string> NormalCurseNames = new List<string>
		{
			"Cursed", "Corrupted", "Evil", "Wretched" 
		};
		public static readonly List<string> SevereCurseNames = new List<string>
		{
			"Blighted", "Unholy", "Infernal", "Chthonian" 
		};

		/// <summary>
		/// Returns null for None or any value other than Mild, Normal and Severe, so callers must
		/// handle a missing name for uncursed items.
		/// </summary>
		public static string GetCurseName(this CurseSeverity severity, Random random)
		{
			switch (severity)
			{
				case CurseSeverity.Mild:
					return MildCurseNames[random.Next(MildCurseNames.Count)];
				case CurseSeverity.Normal:
					return NormalCurseNames[random.Next(NormalCurseNames.Count)];
				case CurseSeverity.Severe:
					return SevereCurseNames[random.Next(SevereCurseNames.Count)];
				default:
					return null;
			}
		}

		/// <summary>
		/// The receiver is ignored: the result is drawn uniformly from every enum value with None
		/// removed, so IsCursed is true for whatever it returns.
		/// </summary>
		public static CurseSeverity Random(this CurseSeverity severity, Random random)
		{
			var values = ((CurseSeverity[])Enum.GetValues(typeof(CurseSeverity))).ToList();
			values.Remove(CurseSeverity.None);
			return values[random.Next(values.Count)];
		}

		public static bool IsCursed(this CurseSeverity severity)
		{
			return severity != CurseSeverity.None;
		}

		/// <summary>
		/// Severe and any unlisted value map to Severe, so repeated calls saturate:
		/// None→Mild→Normal→Severe→Severe.
		/// </summary>
		public static CurseSeverity Increase(this CurseSeverity severity)
		{
			switch (severity)
			{
				case CurseSeverity.None:
					return CurseSeverity.Mild;
				case CurseSeverity.Mild:
					return CurseSeverity.Normal;
				case CurseSeverity.Normal:
					return CurseSeverity.Severe;
				default:
					return CurseSeverity.Severe;
			}
		}
	}
}
