/*
 * Declares outline format kinds and two callback signatures: a per-glyph visitor given position,
 * size and options, and a pair-kerning lookup.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace OpenTypeDotNet
{
    public enum OutlinesFormat
    {
        Unsupported,
        TrueType,
        CFF
    }

    public delegate void ForEachGlyphCallback(Glyph glyph, double x, double y, double fontSize, FontOptions options);

    public delegate int GetGposKerningValueDelegate(int leftGlyph, int rightGlyph);
}
