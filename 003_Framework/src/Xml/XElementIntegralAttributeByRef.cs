/*
 * Extension methods that read a named attribute into a caller's variable, parsing the text with
 * the invariant culture, so 1.5 reads as 1.5 whatever the current culture. When the attribute is
 * absent the variable keeps its prior value, so callers set a default before the call.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
	public static class XElementIntegralAttributeByRef
	{
		public static void AttributeToInt(this XElement ele, string name, ref int value ) 
		{
			XAttribute attribute = ele.Attribute (name);
			// Text that doesn't parse makes Convert throw FormatException, and out-of-range
			// numbers throw OverflowException; value is then left unchanged.
			if (attribute != null) {
				value = Convert.ToInt32 (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
		}
		
		public static void AttributeToLong(this XElement ele, string name, ref long value ) 
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				value =  Convert.ToInt64 (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
		}
		
		public static void AttributeToFloat(this XElement ele, string name, ref float value ) 
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				value =  Convert.ToSingle (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
		}
		
		public static void AttributeToDouble(this XElement ele, string name, ref double value ) 
		{ 
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				value = Convert.ToDouble (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
		}
		
		public static void AttributeToBool(this XElement ele, string name, ref bool value ) 
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// Convert.ToBoolean accepts only True or False in any letter case; text such as 1
				// or yes throws.
				value =  Convert.ToBoolean (ele.Attribute (name).Value, CultureInfo.InvariantCulture);
			}
		}

		public static void AttributeToString(this XElement ele, string name, ref string value ) 
		{
			XAttribute attribute = ele.Attribute (name);
			if (attribute != null) {
				// An attribute that is present but empty yields an empty string, not null.
				value = ele.Attribute (name).Value;
			}

		}
	}
}
