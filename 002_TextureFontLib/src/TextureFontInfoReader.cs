using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace TextureFontLib
{
    /// <summary>
    /// Reads a <see cref="TextureFontInfo"/> from a font's .nfo content file, an XNB whose reader is
    /// "TextureFontLib.TextureFontInfoReader, TextureFontLib". After the XNB header the font holds, little-endian:
    /// string Name, int32 HSpace, int32 VSpace, bool Bold, bool Italic, float PointSize, int32 LineSize,
    /// int32 XOffset, int32 YOffset, int32 CharNum, then per glyph uint16 character and int32 X, Y, Width, Height, Advance.
    /// </summary>
    public class TextureFontInfoReader : ContentTypeReader<TextureFontInfo>
    {
        protected override TextureFontInfo Read(ContentReader input, TextureFontInfo existingInstance)
        {
            TextureFontInfo info = existingInstance ?? new TextureFontInfo();
            info.Name = input.ReadString();
            info.NameLength = info.Name.Length;
            info.HSpace = input.ReadInt32();
            info.VSpace = input.ReadInt32();
            info.Bold = input.ReadBoolean();
            info.Italic = input.ReadBoolean();
            info.PointSize = input.ReadSingle();
            info.LineSize = input.ReadInt32();
            info.XOffset = input.ReadInt32();
            info.YOffset = input.ReadInt32();
            info.CharNum = input.ReadInt32();
            info.Characters = new char[info.CharNum];
            info.Glyphs = new Dictionary<char, Glyph>(info.CharNum);
            for (int i = 0; i < info.CharNum; i++)
            {
                char c = (char)input.ReadUInt16();
                info.Characters[i] = c;
                info.Glyphs[c] = new Glyph(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());
            }
            return info;
        }
    }
}
