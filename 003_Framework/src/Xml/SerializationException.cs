/*
 * Defines the exception type raised for XML serialization failures.
 */
using System.Runtime.Serialization;

namespace Galsavel.Framework.Xml
{
    public class SerializationException : CustomException
    {
        public SerializationException (string message = null) : base (message)
        {
        }
    }
}
