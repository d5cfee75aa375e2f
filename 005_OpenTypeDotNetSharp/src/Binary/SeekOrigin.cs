namespace OpenTypeDotNet.Binary
{
    /// <summary>
    /// Specifies the position in a stream to seek from.
    /// </summary>
    public enum SeekOrigin
    {
        /// <summary>
        /// Offsets are measured from the start, the current position or the end.
        /// </summary>
        Begin,

        Current,

        End
    }
}
