/*
 * Extension methods that wrap a single primitive, enum or string in an XElement named after its
 * CLR type, such as Int32 or Double, with the value as text. Numbers are formatted with the
 * invariant culture, so 1.5 is written as 1.5 and never 1,5. XmlHelper.AddNameTo then tags each
 * element with the optional name.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Galsavel.Framework.Xml
{
	/// <summary>
	/// Extension methods for System.Object (mostly primitives).
	/// </summary>
	public static class IntegralToXml
	{
		public static XElement ToXml(this byte value, string name = null)
		{
			XElement tag = new XElement ("Byte");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this sbyte value, string name = null)
		{
			XElement tag = new XElement ("SByte");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this char value, string name = null)
		{
			// A char holds one UTF-16 code unit, hence the Utf16Char tag.
			XElement tag = new XElement ("Utf16Char");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this short value, string name = null)
		{
			XElement tag = new XElement ("Int16");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this ushort value, string name = null)
		{
			XElement tag = new XElement ("UInt16");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this int value, string name = null)
		{
			XElement tag = new XElement ("Int32");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this uint value, string name = null)
		{
			XElement tag = new XElement ("UInt32");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this long value, string name = null)
		{
			XElement tag = new XElement ("Int64");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this ulong value, string name = null)
		{
			XElement tag = new XElement ("UInt64");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this decimal value, string name = null)
		{
			XElement tag = new XElement ("Decimal");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this float value, string name = null)
		{
			XElement tag = new XElement ("Single");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this double value, string name = null)
		{
			XElement tag = new XElement ("Double");
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
		
		public static XElement ToXml(this bool value, string name = null)
		{
			XElement tag = new XElement ("Boolean");
			// The text is True or False, which Convert.ToBoolean reads back.
			tag.Value = value.ToString (CultureInfo.InvariantCulture);
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}

		public static XElement ToXml(this Enum value, string name = null)
		{
			XElement tag = new XElement("Enum");
			// Enum text is the member name, comma-separated names for a combined [Flags] value, or
			// the number when no name matches.
			tag.Value = value.ToString();
			XmlHelper.AddNameTo(tag, name);
			// Only the short type name is stored, without its namespace, and it comes after any
			// attribute AddNameTo adds.
			tag.Add (new XAttribute ("type", value.GetType ().Name));
			return tag;
		}

		public static XElement ToXml (this string value, string name = null, CultureInfo culture = null)
		{
			XElement tag = new XElement ("String");

			// When XmlHelper reports characters that XML can't hold, the text goes through
			// ToBase64 and is marked format=base64 so a reader knows to decode it.
			if (XmlHelper.HasInvalidXmlCharacters(value)) {
				tag.Add (new XAttribute("format", "base64"));
				// Formatting a string with a culture returns the same text, so culture affects
				// only the culture attribute below.
				tag.Value = value.ToString(culture ?? CultureInfo.InvariantCulture).ToBase64();
			}
			else if (value != null) {
				tag.Value = value.ToString(culture ?? CultureInfo.InvariantCulture);
			}

			// CultureInfo.ToString gives the culture name, for example fr-FR; with no culture the
			// attribute is left out.
			if (culture != null) {
				tag.Add(new XAttribute("culture", culture.ToString()));
			}
			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
	}
}
