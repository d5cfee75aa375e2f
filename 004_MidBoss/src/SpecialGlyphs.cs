/*
 * Maps eleven special character codes to glyph metrics in two lookup tables, one for normal text
 * rendering and one for pixel text rendering. The static constructor fills both tables once with
 * the same keys. The two properties then hand out those shared tables.
 */
using System.Collections.Generic;
using TextureFontLib;

namespace MidBoss
{
	/// <summary>
	/// Helper class for sending special character codes within text rendering.
	/// </summary>
	public static class SpecialGlyphs
	{
		#region Character codes
		/// <summary>
		/// Each code lies in Unicode's Private Use Area. Every code needs an entry in both tables
		/// below, or lookups in one of them will miss it.
		/// </summary>
		public const char YarnBalls = '\uE000';
		public const char ArrowUp = '\uE001';
		public const char ArrowDown = '\uE002';
		public const char Unidentified = '\uE003';
		public const char Cursed = '\uE004';
		public const char Cratefish = '\uE005';
		public const char Master = '\uE006';
		public const char Targeted = '\uE007';
		public const char Innate = '\uE008';
		public const char NotTargeted = '\uE009';
		public const char NotInnate = '\uE010';
		#endregion

		/// <summary>
		/// Glyph information for character codes in this helper class.
		/// </summary>
		private static Dictionary<char, Glyph> glyphs, pixelGlyphs;
		/// <summary>
		/// Runs once before the class is first used, so both tables are filled before either
		/// property is read.
		/// </summary>
		static SpecialGlyphs()
		{
			glyphs = new Dictionary<char, Glyph>
			{
				{ YarnBalls, new Glyph(1, 13, 17, 18, 16) { HasOwnColor = true } },
				{ ArrowUp, new Glyph(33, 13, 16, 18, 16) },
				{ ArrowDown, new Glyph(65, 13, 16, 18, 16) },
				{ Unidentified, new Glyph(97, 13, 16, 18, 16) },
				{ Cursed, new Glyph(129, 13, 16, 18, 16) },
				{ Cratefish, new Glyph(161, 13, 17, 18, 16) { HasOwnColor = true } },
				{ Master, new Glyph(193, 13, 17, 19, 18) { HasOwnColor = true } },
				{ Targeted, new Glyph(0, 45, 18, 19, 17) { HasOwnColor = true } },
				{ Innate, new Glyph(32, 45, 18, 19, 17) { HasOwnColor = true } },
				{ NotTargeted, new Glyph(64, 45, 18, 19, 17) { HasOwnColor = true } },
				{ NotInnate, new Glyph(96, 45, 18, 19, 17) { HasOwnColor = true } }
			};
			// Uses the same keys as glyphs, with different metrics for the pixel font. A duplicate
			// key in either initializer throws during type initialization.
			pixelGlyphs = new Dictionary<char, Glyph>
			{
				{ YarnBalls, new Glyph(3, 18, 17, 13, 17) { HasOwnColor = true } },
				{ ArrowUp, new Glyph(35, 18, 16, 13, 17) },
				{ ArrowDown, new Glyph(67, 18, 16, 13, 17) },
				{ Unidentified, new Glyph(99, 18, 16, 13, 17) },
				{ Cursed, new Glyph(131, 18, 16, 13, 17) },
				{ Cratefish, new Glyph(163, 18, 17, 13, 17) { HasOwnColor = true } },
				{ Master, new Glyph(195, 18, 17, 14, 19) { HasOwnColor = true } },
				{ Targeted, new Glyph(3, 49, 15, 15, 18) { HasOwnColor = true } },
				{ Innate, new Glyph(35, 49, 15, 15, 18) { HasOwnColor = true } },
				{ NotTargeted, new Glyph(67, 49, 15, 15, 18) { HasOwnColor = true } },
				{ NotInnate, new Glyph(99, 49, 15, 15, 18) { HasOwnColor = true } }
			};
		}

		/// <summary>
		/// Glyph metrics for special character codes in text rendering.
		/// </summary>
		public static Dictionary<char, Glyph> Glyphs
		{
			get
			{
				// Returns the shared instance rather than a copy, so a caller's edits are seen by
				// every later reader.
				return glyphs;
			}
		}

		/// <summary>
		/// Glyph metrics for special character codes in pixel text rendering.
		/// </summary>
		public static Dictionary<char, Glyph> PixelGlyphs
		{
			get
			{
				return pixelGlyphs;
			}
		}
	}
}
