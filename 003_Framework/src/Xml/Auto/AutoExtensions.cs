/*
 * Fallback extensions for any object that mark XML serialization as unsupported. FromXml returns
 * the object unchanged and ToXml returns null, and each call raises an obsolete warning.
 */
using System;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml.Auto
{
	public static class AutoExtensions
	{
		[Obsolete("This type does not have any Xml serialization, consider applying the [Unsaved] attribute.")]
		public static object FromXml(this object e, XElement ele)
		{
			return e;
		}

		[Obsolete("This type does not have any Xml serialization, consider applying the [Unsaved] attribute.")]
		public static XElement ToXml(this object data, string name = null)
		{
			return null;
		}
	}
}
