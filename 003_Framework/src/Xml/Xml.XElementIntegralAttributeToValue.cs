/*
 * Extension methods that return a named attribute parsed with the invariant culture as a nullable
 * value, or null when the element has no such attribute. This lets callers tell absence apart from
 * a parsed 0 or false. Their names match the default-value and ref forms in the same namespace,
 * and the differing parameter lists keep each call unambiguous.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
	public static class XElementIntegralAttributeToNullable
	{
		public static int? AttributeToInt(this XElement ele, string name) 
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// Present text must still parse; bad text throws from Convert instead of giving
				// null.
				return	Convert.ToInt32 (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
			return null;
		}
		
		public static long? AttributeToLong(this XElement ele, string name)
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				return Convert.ToInt64 (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
			return null;
		}
		
		public static float? AttributeToFloat(this XElement ele, string name) 
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				return Convert.ToSingle (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
			return null;
		}
		
		public static double? AttributeToDouble(this XElement ele, string name) 
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				return Convert.ToDouble (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
			return null;
		}
		
		public static bool? AttributeToBool(this XElement ele, string name)
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// Only True or False in any letter case parses; other text throws rather than
				// returning null.
				return Convert.ToBoolean (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
			return null;
		}

		public static string AttributeToString(this XElement ele, string name)
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// An empty attribute returns an empty string, so null always means the attribute
				// is missing.
				return ele.Attribute (name).Value;
			}
			return null;
		}
	}
}
