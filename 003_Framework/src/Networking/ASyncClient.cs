/*
 * Declares the client's event signatures for connecting, receiving an INetworkMessage and
 * disconnecting with a reason; each one passes the client.
 */
using System.Net;

namespace Galsavel.Framework.Networking
{
    public delegate void ClientConnectedDelegate(ASyncClient client, EndPoint remoteHost);

    public delegate void ClientReceiveMessageDelegate(ASyncClient client, INetworkMessage message);

    public delegate void ClientDisconnectedDelegate(ASyncClient client, string reason);
}
