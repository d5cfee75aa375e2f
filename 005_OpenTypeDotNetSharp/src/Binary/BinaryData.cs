namespace OpenTypeDotNet.Binary
{
    /// <summary>
    /// The bytes of a font file.
    /// </summary>
    public class BinaryData
    {
        private readonly byte[] bytes;

        public BinaryData(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Number of bytes.
        /// </summary>
        public int Length
        {
            get { return bytes.Length; }
        }

        /// <summary>
        /// Get the byte at an offset.
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public byte this[int offset]
        {
            get { return bytes[offset]; }
        }
    }
}
