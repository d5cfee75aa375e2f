/*
 * Extension methods that return a named attribute parsed with the invariant culture, or the
 * caller's default when the element has no such attribute. The default only covers absence: an
 * attribute whose text fails to parse makes Convert throw rather than fall back.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
	public static class XElementIntegralAttributeToValue
	{
		public static int AttributeToInt(this XElement ele, string name, int defaultValue) 
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// For example, count="42" returns 42, while a missing count attribute returns
				// defaultValue.
				return	Convert.ToInt32 (attribute.Value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
		
		public static long AttributeToLong(this XElement ele, string name, long defaultValue)
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// Values beyond the long range throw OverflowException, not the default.
				return Convert.ToInt64 (attribute.Value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
		
		public static float AttributeToFloat(this XElement ele, string name, float defaultValue)
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				return Convert.ToSingle (attribute.Value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
		
		public static double AttributeToDouble(this XElement ele, string name, double defaultValue)
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				return Convert.ToDouble (attribute.Value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
		
		public static bool AttributeToBool(this XElement ele, string name, bool defaultValue) 
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// Only True or False in any letter case parses; 1 or yes throws instead of
				// returning defaultValue.
				return Convert.ToBoolean (attribute.Value, CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
		
		public static string AttributeToString(this XElement ele, string name, string defaultValue)
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// An empty attribute returns an empty string, not defaultValue.
				return ele.Attribute (name).Value;
			}
			return defaultValue;
		}
	}
}
