using System.Collections.Generic;

namespace TextureFontLib
{
    /// <summary>
    /// The metrics of a texture font: spacing, sizes, offsets and the rectangle of each glyph in the font texture.
    /// Loaded from a font's .nfo content file by <see cref="TextureFontInfoReader"/>.
    /// </summary>
    public class TextureFontInfo
    {
        public string Name;
        public int NameLength;
        public int HSpace;
        public int VSpace;
        public bool Bold;
        public bool Italic;
        public float PointSize;
        public int LineSize;
        public int XOffset;
        public int YOffset;
        public int CharNum;
        public char[] Characters;
        public Dictionary<char, Glyph> Glyphs;
    }
}
