/*
 * Exception for XML format errors, passing its message and optional inner exception to
 * CustomException.
 */
using System;

namespace Galsavel.Framework.Xml
{
	public class XmlFormatException : CustomException
	{
		public XmlFormatException(string message) : base(message) { }

		public XmlFormatException(string message, Exception innerException) : base(message, innerException) {}
	}
}
