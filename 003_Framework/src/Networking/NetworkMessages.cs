using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Networking
{
    /// <summary>
    /// Interface definition for a base data type to be sent and received over the socket.
    /// </summary>
    public interface IMessageArgument
    {
        /// <summary>
        /// The data value being sent.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// The binary data of this argument.
        /// </summary>
        byte[] Binary { get; set; }

        /// <summary>
        /// The endian byte order this argument will serialize in.
        /// </summary>
        Endian Endian { get; set; }
       
        /// <summary>
        /// Converts the base data of this argument to a binary array.
        /// </summary>
        /// <returns>A binary array of the data.</returns>
        byte[] ToBinary();

        /// <summary>
        /// Converts a binary array to the argument value.
        /// </summary>
        /// <returns>The value of the arguments based on the binary data.</returns>
        object FromBinary();
        /// <summary>
        /// Converts a portion of a binary array to the argument value.
        /// </summary>
        /// <returns>The value of the arguments based on the binary data.</returns>
        object FromBinary(byte[] data, ref int startIndex);
    }

    /// <summary>
    /// Interface Definition for a network message argument used for sending and receiving data.
    /// </summary>
    public interface INetworkMessage
    {
        /// <summary>
        /// The message number of this message.
        /// </summary>
        int MessageNum { get; set; }
        /// <summary>
        /// The endian byte order this message will be serialized as.
        /// </summary>
        Endian Endian { get; set; }

        /// <summary>
        /// Serializes this object to a binary byte array for transmission.
        /// </summary>
        /// <returns>A binary representation of this classes message and data.</returns>
        byte[] ToBinary();

        /// <summary>
        /// De-Serializes this object from a byte array that has been
        /// unserialized from a binary network stream.
        /// </summary>
        /// <param name="data">The array of binary data to populate this object with.</param>
        /// <returns>This classes de-serialized version.</returns>
        INetworkMessage FromBinary(byte[] data);

        /// <summary>
        /// Works like FromBinary(data) but starts reading at startIndex, so a message can be
        /// decoded from a buffer that holds other bytes before it. Unlike
        /// IMessageArgument.FromBinary, startIndex is passed by value, so the caller is not told
        /// where this message ended. The offset of any data that follows has to be worked out
        /// separately. Bytes are read in the order given by Endian, which has to match the order
        /// the sender wrote.
        /// </summary>
        INetworkMessage FromBinary(byte[] data, int startIndex);

        /// <summary>
        /// Allows a user to view all arguments making up this message.
        /// </summary>
        List<IMessageArgument> Arguments { get; }
        /// <summary>
        /// Gets the do not sign message flag.
        /// </summary>
        /// <remarks>
        /// This flag allows a message to avoid being signed.  ASyncClients should delegate the function of the
        /// <b>Protocol.DoNotSignAttribute</b> to all inherited messages by default.  This attribute allows users to disable 
        /// the message signing protocol for a specific message, which means less security.
        /// </remarks>
        bool DoNotSign { get; }
    }
}
