using System;

namespace TextureFontLib
{
    /// <summary>
    /// Thrown when none of the styles of a font can be found.
    /// </summary>
    public class FontNotFoundException : Exception
    {
        public FontNotFoundException(string fontName)
            : base("Font '" + fontName + "' could not be found.")
        {
        }
    }
}
