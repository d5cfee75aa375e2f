/*
 * Checks the OpenType reader against a font file installed on the system. It covers naming and
 * metric tables, glyph outlines turned into path strings, kerning through both lookup paths and
 * text layout, and rejection of a file that is not a font. Font is static and loaded once when the
 * class is first used, so all tests share it, and a missing file fails every test.
 */
using OpenTypeDotNet;
using OpenTypeDotNet.Tables;
using Xunit;

namespace MidBoss.Tests
{
    public class OpenTypeTests
    {
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private static readonly Font Font = Font.Load(DejaVuSans);

        /// <summary>
        /// Writes each path command as a letter and its coordinates. Q lists the control point then
        /// the end point, Close becomes Z, and other commands use the first letter of their type
        /// name, such as M or L.
        /// </summary>
        private static string Outline(Glyph glyph)
        {
            // Adding 0.0 turns the -0 of a flipped y of 0 into 0.
            return string.Join(" ", glyph.Path.Commands.Select(c => c.Type == PathCommandType.QuadraticCurve
                ? $"Q {c.X1} {c.Y1 + 0.0} {c.X} {c.Y + 0.0}"
                : c.Type == PathCommandType.Close ? "Z" : $"{c.Type.ToString()[0]} {c.X} {c.Y + 0.0}"));
        }

        [Fact]
        public void LoadReadsNamesAndMetrics()
        {
            Assert.Equal(OutlinesFormat.TrueType, Font.OutlinesFormat);
            Assert.Equal("DejaVu Sans", Font.FamilyName);
            Assert.Equal("Book", Font.Name[NamingTable.fontSubfamily]);
            // 2048 units per em; the metrics, advances and kerning values below are all in these
            // units.
            Assert.Equal(2048, Font.UnitsPerEm);
            Assert.Equal(6253, Font.Glyphs.Count);
            Assert.Equal(1901, Font.Hhea.Ascender);
            Assert.Equal(-483, Font.Hhea.Descender);
            Assert.Equal(400, Font.Os2.WeightClass);
            Glyph a = Font.CharToGlyph('A');
            Assert.Equal(36, a.Index);
            Assert.Equal(1401, a.AdvanceWidth);
            Assert.Equal(16, a.LeftSideBearing);
            // The glyph's name comes through the post table's index into the standard name list.
            Assert.Equal("A", Encoding.StandardNames[Font.Post.GlyphNameIndex[a.Index]]);
        }

        [Fact]
        public void GlyphsGetTheirOutlinesAsPaths()
        {
            // Straight lines, y pointing down.
            Assert.Equal("M 586 0 L 16 -1493 L 227 -1493 L 700 -236 L 1174 -1493 L 1384 -1493 L 815 0 L 586 0 Z",
                Outline(Font.CharToGlyph('V')));

            // Two off-curve points in a row get an on-curve point between them.
            Assert.StartsWith("M 627 -991 Q 479 -991 393 -875.5 Q 307 -760 307 -559 ", Outline(Font.CharToGlyph('o')));

            // A composite glyph is its components, each moved by its offset.
            Glyph aacute = Font.CharToGlyph('Á');
            Assert.True(aacute.IsComposite);
            // The composite's outline begins with the plain A's commands unchanged and ends with
            // the accent, moved by its offset.
            Assert.StartsWith(Outline(Font.CharToGlyph('A')), Outline(aacute));
            Assert.EndsWith("Z M 755 -1899 L 940 -1899 L 712 -1635 L 559 -1635 L 755 -1899 Z", Outline(aacute));
        }

        [Fact]
        public void KerningMovesTheGlyphsOfAText()
        {
            Glyph a = Font.CharToGlyph('A');
            Glyph v = Font.CharToGlyph('V');
            Assert.NotNull(Font.GetGposKerningValueFunction);
            // The A-V pair gives the same value through GetKerningValue and through the Kern table
            // indexed by glyph index.
            Assert.Equal(-131, Font.GetKerningValue(a, v));
            Assert.Equal(-131, Font.Kern[a.Index, v.Index]);
            Assert.Equal(0, Font.GetKerningValue(Font.CharToGlyph('o'), Font.CharToGlyph('o')));

            var withKerning = new List<double>();
            // Size 2048 equals UnitsPerEm, so the scale is 1. A starts at 10, V at 10 + 1401 − 131
            // = 1280, and o at 1280 + 1401 − 159 = 2522.
            Font.ForEachGlyph("AVo", 10, 0, 2048, new FontOptions(), (glyph, x, y, size, options) => withKerning.Add(x));
            Assert.Equal(new double[] { 10, 10 + 1401 - 131, 10 + 1401 - 131 + 1401 - 159 }, withKerning);

            var without = new List<double>();
            Font.ForEachGlyph("AV", 0, 0, 1024, new FontOptions { Kerning = false }, (glyph, x, y, size, options) => without.Add(x));
            // At size 1024, half the em, A's advance of 1401 becomes 700.5, and no kerning is
            // added.
            Assert.Equal(new double[] { 0, 700.5 }, without);
        }

        [Fact]
        public void LoadRejectsAFileThatIsNotAFont()
        {
            // A temporary file, deleted in finally whether Load throws or not.
            string file = System.IO.Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "this is not a font file");
                // Plain text must make Load throw ArgumentException.
                Assert.Throws<ArgumentException>(() => Font.Load(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
