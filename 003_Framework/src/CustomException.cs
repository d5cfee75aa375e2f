/*
 * Exception type whose ErrorMessage property returns the base Message; it is marked serializable
 * and takes either a message or a message plus inner exception.
 */
using System;

namespace Galsavel.Framework
{
    [Serializable()]
    public class CustomException : Exception
    {
        public CustomException(string errorMessage)
            : base(errorMessage)
        {
        }

        public CustomException(string errorMessage, Exception innerEx)
            : base(errorMessage, innerEx)
        {
        }

        public string ErrorMessage
        {
            get
            {
                return Message.ToString();
            }
        }
    }
}
