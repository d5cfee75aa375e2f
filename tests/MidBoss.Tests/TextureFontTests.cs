/*
 * Tests the bitmap font library on a hand-made font: measuring widths, wrapping and clipping,
 * timed typing out of a SpriteString, and loading a font description from a compiled .xnb file
 * through the XNA ContentManager. Widths in the first three tests are sums of glyph advances plus
 * HSpace between glyphs, so each expected number can be traced from the table in Info.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using TextureFontLib;
using Xunit;

namespace MidBoss.Tests
{
    public class TextureFontTests
    {
        // 'a' advances 5, 'b' 7, ' ' 3, '[' 4; 1 pixel between glyphs, lines 10 high and 2 apart.
        private static TextureFontInfo Info()
        {
            return new TextureFontInfo
            {
                Name = "test", HSpace = 1, VSpace = 2, PointSize = 12f, LineSize = 10,
                Glyphs = new Dictionary<char, Glyph>
                {
                    { 'a', new Glyph(0, 0, 5, 10, 5) },
                    { 'b', new Glyph(5, 0, 7, 10, 7) },
                    { ' ', new Glyph(12, 0, 3, 10, 3) },
                    { '[', new Glyph(15, 0, 4, 10, 4) },
                }
            };
        }

        [Fact]
        public void MeasuresAStringGlyphByGlyphSkippingControlCodes()
        {
            TextureFont font = new TextureFont(Info(), null);
            // 5 for a, 1 of HSpace and 7 for b give 13.
            Assert.Equal(13, font.CalcWidth("ab"));
            // Colour control codes add no width, so the result is the same 13.
            Assert.Equal(13, font.CalcWidth("a" + ControlCode.FromColor(Color.Red) + "b" + ControlCode.FromColor()));
            // 10 is 4 + 1 + 5, so the doubled bracket counts as a single '[' glyph; two brackets
            // would give 15.
            Assert.Equal(10, font.CalcWidth("[[a"));
            // Each line is measured on its own and the widest counts: "ab" is 13 and "b" is 7.
            Assert.Equal(13, font.CalcWidth("ab\nb"));
        }

        [Fact]
        public void WrapsAtTheLastSpaceAndClipsAtTheLastFittingChar()
        {
            TextureFont font = new TextureFont(Info(), null);
            // "ab ab" would be 5+1+7+1+3+1+5+1+7 = 31 wide, more than 14, so it breaks at the
            // space into two lines of "ab", each 13 wide.
            SpriteString str = font.CreateString("ab ab", 0, 0, Color.White, 14);
            Assert.Equal(13, str.Width);
            // Two lines of 10 plus a VSpace of 2 between them give 22.
            Assert.Equal(22, str.Height);
            // The result is the index of the last character whose right edge fits: "ab" ends at
            // exactly 13, giving index 1, and "abab" ends at 5+1+7+1+5+1+7 = 27, giving index 3.
            Assert.Equal(1, font.GetClipChar("abab", 13));
            Assert.Equal(3, font.GetClipChar("abab", 27));
        }

        [Fact]
        public void TypesOutAtItsSpeedAndReportsTheTimeUsed()
        {
            TextureFont font = new TextureFont(Info(), null);
            // Four characters, hidden and drawn with a null sprite batch, so only the timing
            // moves.
            SpriteString str = new SpriteString(font, "abab", 0, 0, Color.White, 0, 4, FontAlign.Left) { Visible = false };
            TimeSpan used;
            str.Draw(null, TimeSpan.FromSeconds(0.5), out used);
            Assert.Equal(TimeSpan.FromSeconds(0.5), used);
            Assert.False(str.Done);
            // The string needs one second in all, so after the first 0.5 seconds only 0.5 of these
            // 2 are used, and Done turns true.
            str.Draw(null, TimeSpan.FromSeconds(2), out used);
            Assert.Equal(TimeSpan.FromSeconds(0.5), used);
            Assert.True(str.Done);
        }

        [Fact]
        public void LoadsAnNfoThroughTheContentManager()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nfo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                MemoryStream body = new MemoryStream();
                using (BinaryWriter w = new BinaryWriter(body, Encoding.UTF8, true))
                {
                    // The body follows the XNB layout: one type reader given by name with version
                    // 0, no shared resources, then reader index 1 for the object itself.
                    w.Write7BitEncodedInt(1);
                    w.Write("TextureFontLib.TextureFontInfoReader, TextureFontLib");
                    w.Write(0);
                    w.Write7BitEncodedInt(0);
                    w.Write7BitEncodedInt(1);
                    w.Write("Fixedsys");
                    // Field order is HSpace, VSpace, bold, italic and point size, then line size,
                    // X and Y offsets, the glyph count, and each glyph as its char followed by
                    // five ints; the assertions below read them back in this order.
                    w.Write(1); w.Write(2); w.Write(true); w.Write(false); w.Write(9f);
                    w.Write(16); w.Write(-1); w.Write(3);
                    w.Write(2);
                    w.Write((ushort)'A'); w.Write(0); w.Write(0); w.Write(8); w.Write(16); w.Write(8);
                    w.Write((ushort)'B'); w.Write(8); w.Write(0); w.Write(8); w.Write(16); w.Write(7);
                }
                using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "fixedsys.nfo.xnb"))))
                {
                    w.Write(Encoding.ASCII.GetBytes("XNBd"));
                    w.Write((byte)5);
                    w.Write((byte)0);
                    // The size field counts the whole file: the 10 header bytes (four magic, two
                    // single bytes, and this four-byte size) plus the body.
                    w.Write((uint)(10 + body.Length));
                    w.Write(body.ToArray());
                }

                TextureFontInfo info = new ContentManager(new GameServiceContainer(), dir).Load<TextureFontInfo>("fixedsys.nfo");

                Assert.Equal("Fixedsys", info.Name);
                // NameLength is the eight characters of "Fixedsys".
                Assert.Equal(8, info.NameLength);
                Assert.Equal((1, 2, true, false, 9f), (info.HSpace, info.VSpace, info.Bold, info.Italic, info.PointSize));
                Assert.Equal((16, -1, 3), (info.LineSize, info.XOffset, info.YOffset));
                Assert.Equal(new[] { 'A', 'B' }, info.Characters);
                Assert.Equal("(8, 0, 8, 16, 7)", info.Glyphs['B'].ToString());
                // A's advance of 8, an HSpace of 1 and B's advance of 7 give 16.
                Assert.Equal(16, new TextureFont(info, null).CalcWidth("AB"));
            }
            finally
            {
                // The folder is deleted with its contents in finally, so it is gone even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
