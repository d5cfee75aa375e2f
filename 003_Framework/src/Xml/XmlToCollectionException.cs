/*
 * Raised when XML cannot be read into a collection; it can wrap a cause.
 */
using System;
namespace Galsavel.Framework.Xml
{
	public class XmlToCollectionException : CustomException
	{
		public XmlToCollectionException(
			string message,
			Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
