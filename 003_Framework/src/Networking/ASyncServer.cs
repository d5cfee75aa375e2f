using System.Net.Sockets;

namespace Galsavel.Framework.Networking
{
}
