/*
 * Byte widths of the font file's primitive types, for advancing offsets; for example, Fixed and
 * ULong each span four bytes.
 */
namespace OpenTypeDotNet
{
    /// <summary>
    /// Sizes of types in bytes
    /// </summary>
    public static class TypeOffsets
    {
        public const int Byte = 1;

        public const int UShort = 2;

        public const int Short = 2;

        public const int ULong = 4;

        public const int Fixed = 4;

        public const int LongDateTime = 8;

        public const int Tag = 4;
    }
}
