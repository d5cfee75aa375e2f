using System.Globalization;
using Microsoft.Xna.Framework;

namespace TextureFontLib
{
    /// <summary>
    /// A code embedded in a string that texture fonts draw: "[#RRGGBBAA]" draws the text after it in that color,
    /// "[#]" returns to the string's own color. A literal '[' is written "[[".
    /// </summary>
    public struct ControlCode
    {
        private readonly string code;

        private ControlCode(string code)
        {
            this.code = code;
        }

        /// <summary>
        /// The code that colors the text after it, or that returns to the string's own color when color is null.
        /// </summary>
        public static ControlCode FromColor(Color? color = null)
        {
            if (!color.HasValue)
            {
                return new ControlCode("[#]");
            }
            Color c = color.Value;
            return new ControlCode("[#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") + c.A.ToString("X2") + "]");
        }

        /// <summary>
        /// Reads the color code that starts at text[index]. Returns its length, or 0 when no code starts there.
        /// </summary>
        internal static int Parse(string text, int index, ref Color? color)
        {
            if (index + 2 < text.Length && text[index + 1] == '#' && text[index + 2] == ']')
            {
                color = null;
                return 3;
            }
            uint rgba;
            if (index + 10 < text.Length && text[index + 1] == '#' && text[index + 10] == ']'
                && uint.TryParse(text.Substring(index + 2, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgba))
            {
                color = new Color((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
                return 11;
            }
            return 0;
        }

        public override string ToString()
        {
            return this.code ?? "";
        }

        public static implicit operator string(ControlCode code)
        {
            return code.ToString();
        }
    }
}
