using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Galsavel.Framework.Networking
{
    /// <summary>
    /// Handles a message that has already been decoded into an INetworkMessage. Unlike
    /// SocketReceiveMessageDelegate, it gets neither the raw bytes nor the socket. A handler that
    /// needs to reply or to know the sender must get that some other way, for example through a
    /// closure over the socket.
    /// </summary>
    public delegate void MessageHandler(INetworkMessage message);
    /// <summary>
    /// Generic delegate for the SocketConnectedEventHandler event handling.
    /// </summary>
    /// <param name="socket">The socket the client has connected to, either inbound or outbound.</param>
    /// <param name="remoteHost">The remote host the socket has connected to.</param>
    public delegate void SocketConnectedDelegate(ASyncSocket socket, EndPoint remoteHost);
    /// <summary>
    /// Generic delegate for the SocketDisconnectedEventHandler handling.
    /// </summary>
    /// <param name="socket">The socket the client connected to.</param>
    /// <param name="message">The end-user message describing the connection end state.</param>
    public delegate void SocketDisconnectedDelegate(ASyncSocket socket, string message);
    /// <summary>
    /// Generic delegate for handling an incoming connection.
    /// </summary>
    /// <param name="listener">The listening socket that received the connection.</param>
    /// <param name="socket">The socket of the incoming connection.</param>
    public delegate void SocketReceiveConnectionDelegate(ASyncSocket listener, ASyncSocket socket);
    /// <summary>
    /// Generic delegate for handling a received message.
    /// </summary>
    /// <param name="socket">The current client the message was received from.</param>
    /// <param name="message">The server received message.</param>
    public delegate void SocketReceiveMessageDelegate(ASyncSocket socket, byte[] message);
    /// <summary>
    /// Dectates how the ASyncSocket handles commands send vs receive.
    /// </summary>
    public enum SocketMessageMode
    {
        /// <summary>
        /// Once a command is sent, the ASyncSocket no longer reads until the receive callback has finished.  
        /// This is safer but has the downside of not being able to concurrently send while reading an incoming packed.
        /// </summary>
        Synchronous,
        /// <summary>
        /// This will allow messages to be sent immediately and a packet will be read in immediately after the send command has been 
        /// put on the socket.
        /// </summary>
        Asynchronous
    }
}
