namespace OpenTypeDotNet.Binary
{
    /// <summary>
    /// Specifies an byte order for the data.
    /// </summary>
    public enum Endian
    {
        Little,
        Big,
        System,

        /// <summary>
        /// Aliases share values, so Network equals Big, and Unknown and Host equal System.
        /// </summary>
        Network = Big,
        Unknown = System,
        Host = System
    }
}
