namespace Galsavel.Framework
{
    /// <summary>
    /// Several names are aliases. Network equals Big, and System, Unknown and Host all equal 2, so
    /// a switch can list only one of each.
    /// </summary>
    public enum Endian
    {
        /// <summary>
        /// Little-Endian format, also known as "Intel Format".
        /// </summary>
        Little = 0,
        /// <summary>
        /// Big-Endian format, also known as "Network Format".
        /// </summary>
        Big = 1,
        /// <summary>
        /// System Endian format, reverts to little-endian if nothing defined.
        /// </summary>
        System = 2,
        /// <summary>
        /// Big-Endian format, also know as "Motorola Format".
        /// </summary>
        Network = 1,
        /// <summary>
        /// Endian is not specified. System Endianness will be used.
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// Host Endian format, the same as the system endianness.
        /// </summary>
        Host=2
    }
}
