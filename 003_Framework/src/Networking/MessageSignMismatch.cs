using System.Linq;

namespace Galsavel.Framework.Networking
{
    /// <summary>
    /// The delegate definition for executing a mismatch behavior delegation.
    /// </summary>
    public delegate SignMismatchBehavior MessageSignMismatch(object source);
    
    /// <summary>
    /// The available behaviors.
    /// </summary>
    public enum SignMismatchBehavior
    {
        /// <summary>
        /// Disconnects from the client.
        /// </summary>
        Disconnect,
        /// <summary>
        /// Throws an exception in the EventsThread
        /// </summary>
        Throw,
        /// <summary>
        /// Ignores the message, and basically consumes it.
        /// </summary>
        Ignore
    }
}
