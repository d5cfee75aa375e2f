using System;

namespace TextureFontLib
{
    /// <summary>
    /// Reports that a font lacks the requested style (default, bold, italic, bolditalic) and another style stands in for it.
    /// </summary>
    public class FontDecorationException : Exception
    {
        public FontDecorationException(string fontName, string requested, string used)
            : base("Font '" + fontName + "' has no " + requested + " style; the " + used + " style is used instead.")
        {
        }
    }
}
