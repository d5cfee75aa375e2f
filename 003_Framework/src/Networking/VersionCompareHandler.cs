/*
 * A callback that gets the checker and both the current and the retrieved VersionInfo.
 */
using System.Net.Sockets;

namespace Galsavel.Framework.Networking
{
    public delegate void VersionCompareHandler(VersionChecker source, VersionInfo current, VersionInfo retrieved);
}
