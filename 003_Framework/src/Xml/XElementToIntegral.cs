/*
 * Reads numbers, chars, booleans, strings and enums from the text content of XML elements. Each
 * FromXml overload ignores its receiver's value, except the Enum one, which reads its runtime
 * type, and forwards to the matching ToXxx reader, so callers choose a reader by the static type
 * of a variable. The numeric, char and bool readers parse ele.Value with Convert under the
 * invariant culture. Each reader has a twin that returns a supplied default when the element
 * itself is null. The string readers first pass the text through FromBase64 when a format
 * attribute asks for base64.
 */
using System;
using System.Globalization;

using Microsoft.Xna.Framework;

using System.Xml;
using System.Xml.Linq;

using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Xml
{
	public static class XElementToIntegral
	{
		/// <summary>
		/// The receiver b is never read; it only lets overload resolution pick the reader, as in
		/// someByte.FromXml(ele).
		/// </summary>
		public static Byte FromXml(this Byte b, XElement ele)
		{
			return ele.ToByte();
		}

		public static SByte FromXml(this SByte b, XElement ele)
		{
			return ele.ToSByte();
		}

		public static Char FromXml(this Char c, XElement ele)
		{
			return ele.ToChar();
		}

		public static Int16 FromXml(this Int16 s, XElement ele)
		{
			return ele.ToShort();
		}

		public static UInt16 FromXml(this UInt16 s, XElement ele)
		{
			return ele.ToUShort();
		}

		public static Int32 FromXml(this Int32 i, XElement ele)
		{
			return ele.ToInt();
		}

		public static UInt32 FromXml(this UInt32 i, XElement ele)
		{
			return ele.ToUInt();
		}

		public static Int64 FromXml(this Int64 l, XElement ele)
		{
			return ele.ToLong();
		}

		public static UInt64 FromXml(this UInt64 l, XElement ele)
		{
			return ele.ToULong();
		}

		public static Decimal FromXml(this Decimal d, XElement ele)
		{
			return ele.ToDecimal();
		}

		public static Single FromXml(this Single f, XElement ele)
		{
			return ele.ToFloat();
		}

		public static Double FromXml(this Double d, XElement ele)
		{
			return ele.ToDouble();
		}

		public static Boolean FromXml(this Boolean b, XElement ele)
		{
			return ele.ToBool();
		}

		public static String FromXml(this String s, XElement ele)
		{
			return ele.ToCulturedString();
		}

		/// <summary>
		/// e must be a non-null boxed enum, because its runtime type, not the static Enum, decides
		/// which enum is parsed.
		/// </summary>
		public static Enum FromXml(this Enum e, XElement ele)
		{
			return ele.ToEnum(e.GetType());
		}

		/// <summary>
		/// ele.Value joins all descendant text, so "" or "1.5" throw FormatException, while "256"
		/// or "-1" throw OverflowException.
		/// </summary>
		public static Byte ToByte(this XElement ele)
		{
			return Convert.ToByte(ele.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Only a missing element yields defaultValue; an element that is present but empty still
		/// reaches Convert and throws FormatException, and the same holds for every defaulted twin
		/// below.
		/// </summary>
		public static Byte ToByte(this XElement ele, Byte defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToByte(ele.Value, CultureInfo.InvariantCulture);
		}

		public static SByte ToSByte(this XElement ele)
		{
			return Convert.ToSByte(ele.Value, CultureInfo.InvariantCulture);
		}

		public static SByte ToSByte(this XElement ele, SByte defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToSByte(ele.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Convert.ToChar(string) needs exactly one character: "A" gives 'A', while "" or "AB"
		/// throw FormatException.
		/// </summary>
		public static Char ToChar(this XElement ele)
		{
			return Convert.ToChar(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Char ToChar(this XElement ele, Char defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToChar(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int16 ToShort(this XElement ele)
		{
			return Convert.ToInt16(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int16 ToShort(this XElement ele, Int16 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToInt16(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt16 ToUShort(this XElement ele)
		{
			return Convert.ToUInt16(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt16 ToUShort(this XElement ele, UInt16 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToUInt16(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int32 ToInt(this XElement ele)
		{
			return Convert.ToInt32(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int32 ToInt(this XElement ele, Int32 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToInt32(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt32 ToUInt(this XElement ele)
		{
			return Convert.ToUInt32(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt32 ToUInt(this XElement ele, UInt32 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToUInt32(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int64 ToLong(this XElement ele)
		{
			return Convert.ToInt64(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Int64 ToLong(this XElement ele, Int64 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToInt64(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt64 ToULong(this XElement ele)
		{
			return Convert.ToUInt64(ele.Value, CultureInfo.InvariantCulture);
		}

		public static UInt64 ToULong(this XElement ele, UInt64 defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToUInt64(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Decimal ToDecimal(this XElement ele)
		{
			return Convert.ToDecimal(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Decimal ToDecimal(this XElement ele, Decimal defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToDecimal(ele.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Under the invariant culture '.' is the decimal separator whatever the machine culture,
		/// so "2.5" reads as 2.5f.
		/// </summary>
		public static Single ToFloat(this XElement ele)
		{
			return Convert.ToSingle(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Single ToFloat(this XElement ele, Single defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToSingle(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Double ToDouble(this XElement ele)
		{
			return Convert.ToDouble(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Double ToDouble(this XElement ele, Double defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToDouble(ele.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Convert.ToBoolean accepts "true" or "false" in any letter case, with surrounding
		/// whitespace; "1" or "yes" throw FormatException.
		/// </summary>
		public static Boolean ToBool(this XElement ele)
		{
			return Convert.ToBoolean(ele.Value, CultureInfo.InvariantCulture);
		}

		public static Boolean ToBool(this XElement ele, Boolean defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return Convert.ToBoolean(ele.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Enum.Parse takes a member name, compared ignoring case by default, or a numeric string;
		/// an unknown name throws ArgumentException, but a numeric string is accepted even when no
		/// member has that value.
		/// </summary>
		public static Enum ToEnum(
			this XElement ele,
			Type enumType,
			bool ignoreCase = true)
		{
			return (Enum)Enum.Parse(enumType, ele.Value, ignoreCase);
		}

		public static Enum ToEnum(
			this XElement ele,
			Type enumType,
			Enum defaultValue,
			bool ignoreCase = true)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			return (Enum)Enum.Parse(enumType, ele.Value, ignoreCase);
		}

		/// <summary>
		/// The generic constraints cannot limit TEnum to enums, so the IsEnum test rejects other
		/// structs at run time; for example ToEnum&lt;int&gt;() throws ArgumentException.
		/// </summary>
		public static TEnum ToEnum<TEnum>(
			this XElement ele,
			bool ignoreCase = true)
			where TEnum : struct, IConvertible, IComparable, IFormattable
		{
			if (typeof(TEnum).IsEnum == false) {
				throw new ArgumentException("TEnum must be an enumerated type.");
			}

			return (TEnum)Enum.Parse(typeof(TEnum), ele.Value, ignoreCase);
		}

		public static TEnum ToEnum<TEnum>(
			this XElement ele,
			TEnum defaultValue,
			bool ignoreCase = true)
			where TEnum : struct, IConvertible, IComparable, IFormattable
		{
			// The type test runs before the null test, so a non-enum TEnum throws even when the
			// element is missing.
			if (typeof(TEnum).IsEnum == false) {
				throw new ArgumentException("TEnum must be an enumerated type.");
			}

			if (ele == null)
			{
				return defaultValue;
			}

			return (TEnum)Enum.Parse(typeof(TEnum), ele.Value, ignoreCase);
		}

		public static String ToCulturedString(this XElement ele)
		{
			var formatAttr = ele.Attribute("format");
			var value = ele.Value;

			if (formatAttr != null && value != null)
			{
				// The format name is lowercased before matching, so "Base64" and "BASE64" both
				// select the base64 step; any other format value leaves the text as it is.
				switch (formatAttr.Value.ToLowerInvariant())
				{
					case "base64":
						value = value.FromBase64();
						break;
				}
			}

			var cultureAttr = ele.Attribute("culture");
			CultureInfo culture;
			if (cultureAttr != null)
			{
				// An unrecognised culture name makes the CultureInfo constructor throw, so a bad
				// culture attribute fails the read.
				culture = new CultureInfo(cultureAttr.Value);
			}
			else
			{
				culture = CultureInfo.InvariantCulture;
			}

			// String.ToString(IFormatProvider) returns the same string, so the culture does not
			// change the text; when IsNullOrEmpty reports true, null is returned instead of the
			// text.
			if (!value.IsNullOrEmpty())
			{
				return value.ToString(culture);
			}

			return null;
		}

		/// <summary>
		/// Only a null element gives defaultValue; an element with empty text still returns null,
		/// not the default.
		/// </summary>
		public static String ToCulturedString(this XElement ele, string defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			var formatAttr = ele.Attribute("format");
			var value = ele.Value;

			if (formatAttr != null && value != null)
			{
				switch (formatAttr.Value.ToLowerInvariant())
				{
					case "base64":
						value = value.FromBase64();
						break;
				}
			}

			var cultureAttr = ele.Attribute("culture");
			CultureInfo culture;
			if (cultureAttr != null)
			{
				culture = new CultureInfo(cultureAttr.Value);
			}
			else
			{
				culture = CultureInfo.InvariantCulture;
			}

			if (!value.IsNullOrEmpty())
			{
				return value.ToString(culture);
			}

			return null;
		}

		/// <summary>
		/// Same steps as ToCulturedString, except that any culture attribute is ignored and the
		/// invariant culture is always used.
		/// </summary>
		public static String ToInvariantString(this XElement ele)
		{
			var formatAttr = ele.Attribute("format");
			var value = ele.Value;

			if (formatAttr != null && value != null)
			{
				switch (formatAttr.Value.ToLowerInvariant())
				{
					case "base64":
						value = value.FromBase64();
						break;
				}
			}

			var culture = CultureInfo.InvariantCulture;

			if (!value.IsNullOrEmpty())
			{
				return value.ToString(culture);
			}

			return null;
		}

		public static String ToInvariantString(this XElement ele, string defaultValue)
		{
			if (ele == null)
			{
				return defaultValue;
			}

			var formatAttr = ele.Attribute("format");
			var value = ele.Value;

			if (formatAttr != null && value != null)
			{
				switch (formatAttr.Value.ToLowerInvariant())
				{
					case "base64":
						value = value.FromBase64();
						break;
				}
			}

			var culture = CultureInfo.InvariantCulture;

			if (!value.IsNullOrEmpty())
			{
				return value.ToString(culture);
			}

			return null;
		}
	}
}
