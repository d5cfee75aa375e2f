using System;
using System.Globalization;
using System.Linq;
using OpenTypeDotNet;

namespace OpenTypeExample
{
    /// <summary>
    /// Loads a font and prints its names, metrics and the glyphs of a word:
    /// dotnet run --project 005_OpenTypeDotNetSharp/example -- [word] [font file]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string word = args.Length > 0 ? args[0] : "AVATAR";
            string file = args.Length > 1 ? args[1] : "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

            Font font = Font.Load(file);
            Console.WriteLine("family: " + font.FamilyName);
            Console.WriteLine("units per em: " + font.UnitsPerEm);
            Console.WriteLine("glyphs: " + font.Glyphs.Count);

            // With the em as font size, pen positions are in font units.
            font.ForEachGlyph(word, 0, 0, font.UnitsPerEm, new FontOptions(), (glyph, x, y, fontSize, options) =>
            {
                Console.WriteLine("glyph {0} at x {1}, advance {2}: {3}", glyph.Index, x, glyph.AdvanceWidth,
                    string.Join(" ", glyph.Path.Commands.Select(Format)));
            });
        }

        private static string Format(PathCommand command)
        {
            // Adding 0.0 turns the -0 of a flipped y of 0 into 0.
            switch (command.Type)
            {
                case PathCommandType.MoveTo:
                    return string.Format(CultureInfo.InvariantCulture, "M {0} {1}", command.X, command.Y + 0.0);
                case PathCommandType.LineTo:
                    return string.Format(CultureInfo.InvariantCulture, "L {0} {1}", command.X, command.Y + 0.0);
                case PathCommandType.QuadraticCurve:
                    return string.Format(CultureInfo.InvariantCulture, "Q {0} {1} {2} {3}", command.X1, command.Y1 + 0.0, command.X, command.Y + 0.0);
                default:
                    return "Z";
            }
        }
    }
}
