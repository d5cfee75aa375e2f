/*
 * Converts runtime values into XElement trees and rebuilds arrays from such trees. DataToXml picks
 * a writer by the value's runtime type: IXSerializable types first, with an assemblyQualifiedName
 * attribute added so readers can resolve the concrete type, then null, primitives,
 * Microsoft.Xna.Framework and system structs, enums, dictionaries and other enumerables; anything
 * else throws. ArrayFromXml reads the shape attributes to allocate an array, then passes it to the
 * Array FromXml extension, which fills it from the child elements with the last index varying
 * fastest. The remaining helpers write name and assembly attributes, check strings for characters
 * XML cannot hold, and map types to short type-name strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Xna.Framework;

using System.Xml;
using System.Xml.Linq;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Xml
{
	public static class XmlHelper
	{
		/// <summary>
		/// Returns null for a "Null" element or when a dimensions or sizeN attribute is missing.
		/// For example, dimensions="2" size0="2" size1="3" lowerbound1="1" gives a 2-by-3 array
		/// whose second index runs from 1 to 3; children then fill (0,1), (0,2), (0,3), (1,1) and
		/// so on.
		/// </summary>
		public static Array ArrayFromXml(XElement ele, Type type)
		{
			var name = ele.Name;
			if (name == "Null")
			{
				return null;
			}

			var dimenElement = ele.Attribute("dimensions");
			if (dimenElement == null)
			{
				// If we do not even have the dimension of the array, we cannot construct it from xml.
				return null;
			}

			// The invariant culture keeps parsing independent of the machine's locale; text that
			// is not a number makes Convert throw instead of returning null.
			var dimensions = Convert.ToInt32(dimenElement.Value, System.Globalization.CultureInfo.InvariantCulture);
			// parse sizes
			var sizesList = new List<Int32>();
			var lowerBoundList = new List<Int32>();

			// A dimensions value of zero or less leaves both lists empty, and Array.CreateInstance
			// rejects an empty lengths array.
			for (var i = 0; i < dimensions; i++)
			{
				var sizeCurrent = ele.Attribute("size" + i);

				if (sizeCurrent == null)
				{
					// Without the size of each dimension the array cannot be constructed.
					return null;
				}

				sizesList.Add(Convert.ToInt32(sizeCurrent.Value, System.Globalization.CultureInfo.InvariantCulture));

				// check if we have a lower bound, if not use default zero.
				var lowerbound = ele.Attribute("lowerbound" + i);

				// Lower bounds default to zero one dimension at a time, so only the dimensions
				// that need another bound must carry the attribute.
				if (lowerbound != null)
				{
					lowerBoundList.Add(Convert.ToInt32(lowerbound.Value, System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					lowerBoundList.Add(0);
				}
			}

			// Both lists gain exactly one entry per dimension, so they always match in length;
			// type must be an array type or GetElementType yields null.
			var arrayObject = Array.CreateInstance(type.GetElementType(), sizesList.ToArray(), lowerBoundList.ToArray());

			// fill with values
			return arrayObject.FromXml(ele);
		}

		/// <summary>
		/// The order of the type tests matters. IXSerializable comes first, so a type that is also
		/// enumerable still uses its own ToXml. IDictionary comes before IEnumerable because every
		/// dictionary is also enumerable.
		/// </summary>
		public static XElement DataToXml(
			object data,
			string name = null)
		{

			XElement tempReturn = null;

			// An as-cast gives null for null data, so null input falls through to the dedicated
			// Null branch.
			var isSerializable = data as IXSerializable;
			if (isSerializable != null)
			{
				tempReturn = isSerializable.ToXml(name);

				// Add assembly information if not exists because of type checking
				var t = data.GetType();
				// The attribute is added only when ToXml did not write it, so the element never
				// gets it twice; ReadInstance throws when an IXSerializable item lacks it.
				var assemblyElement = tempReturn.Attribute("assemblyQualifiedName");
				if (assemblyElement == null)
				{
					tempReturn.Add(
						new XAttribute("assemblyQualifiedName", t.GetAssemblyQualifiedName()));
				}
			}
			else if (data == null)
			{
				// We handle the 'null' case since placing value='null' and
				// checking for a null string returns a empty string instead
				// of a null reference.
				tempReturn = new XElement("Null");
				// AddNameTo leaves the Null element unnamed when name is null or empty.
				XmlHelper.AddNameTo(tempReturn, name);
			}
			else if (data is int)                { tempReturn = IntegralToXml.ToXml((int)data, name); }
			else if (data is float)              { tempReturn = IntegralToXml.ToXml((float)data, name); }
			else if (data is double)             { tempReturn = IntegralToXml.ToXml((double)data, name); }
			else if (data is bool)               { tempReturn = IntegralToXml.ToXml((bool)data, name); }
			else if (data is string)             { tempReturn = IntegralToXml.ToXml((string)data, name); }
			else if (data is char)               { tempReturn = IntegralToXml.ToXml((char)data, name); }
			else if (data is byte)               { tempReturn = IntegralToXml.ToXml((byte)data, name); }
			else if (data is sbyte)              { tempReturn = IntegralToXml.ToXml((sbyte)data, name); }
			else if (data is short)              { tempReturn = IntegralToXml.ToXml((short)data, name); }
			else if (data is ushort)             { tempReturn = IntegralToXml.ToXml((ushort)data, name); }
			else if (data is uint)               { tempReturn = IntegralToXml.ToXml((uint)data, name); }
			else if (data is long)               { tempReturn = IntegralToXml.ToXml((long)data, name); }
			else if (data is ulong)              { tempReturn = IntegralToXml.ToXml((ulong)data, name); }
			else if (data is decimal)            { tempReturn = IntegralToXml.ToXml((decimal)data, name); }
			else if (data is Rectangle)          { tempReturn = StructXmlExtensions.ToXml((Rectangle)data, name); }
			else if (data is Point)              { tempReturn = StructXmlExtensions.ToXml((Point)data, name); }
			else if (data is Vector2)            { tempReturn = StructXmlExtensions.ToXml((Vector2)data, name); }
			else if (data is Vector3)            { tempReturn = StructXmlExtensions.ToXml((Vector3)data, name); }
			else if (data is Vector4)            { tempReturn = StructXmlExtensions.ToXml((Vector4)data, name); }
			else if (data is Color)              { tempReturn = StructXmlExtensions.ToXml((Color)data, name); }
			else if (data is TimeSpan)           { tempReturn = StructXmlExtensions.ToXml((TimeSpan)data, name); }
			else if (data is DateTime)           { tempReturn = StructXmlExtensions.ToXml((DateTime)data, name); }
			else if (data is Guid)               { tempReturn = StructXmlExtensions.ToXml((Guid)data, name); }
			else if (data is Enum)               { tempReturn = IntegralToXml.ToXml((Enum)data, name); }
			else if (data is IDictionary)        { tempReturn = IEnumerableToXml.ToXml((IDictionary)data, name); }
			else if (data is IEnumerable)        { tempReturn = IEnumerableToXml.ToXml((IEnumerable)data, name); }

			// The element is still null here only when no branch matched. Because the null branch
			// always sets an element, data is not null in the else path.
			if (tempReturn != null)
			{
				return tempReturn;
			}
			else
			{
				string msgType = string.Format(
					"Could not serialize object data of underlying type '{0}'{1}, type not recognized.",
					data.GetType().ToString(),
					(!name.IsNullOrEmpty() ? " with name '" + name + "'" : ""));

				string msgCust = "To serialize custom types implement IXSerializable<T>. "
					+ "To serialize types you do not have source access to create extension methods for "
					+ "ToXml() and FromXml() for the type; these types cannot be serialized as part of a "
					+ "collection unless this collection implements IXSerializable<T> and handles its "
					+ "own serialization. In this case it may be easier to create a wrapper for the type "
					+ "which implements IXSerializable<T>.";

				throw new SerializationException(msgType + ' ' + msgCust);
			}
		}

		/// <summary>
		/// Determines if a string contains MalformedXml characters such as '\u0000'.
		/// </summary>
		/// <param name="str"> String to test. </param>
		/// <returns> True if the string contains one or more MalformedXml characters. </returns>
		/// <see cref="http://blogs.msdn.com/b/biztalkdev/archive/2006/04/14/576388.aspx"/>
		/// <see cref="http://stackoverflow.com/questions/5204751/exception-preventing-c-sharp-xelement-constructor-from-decoding-u0000-as-part-of"/>
		/// <see cref="http://www.w3.org/TR/2006/REC-xml-20060816/#charsets"/>
		/// <remarks>To find a list of all MalformedXml input characters and/or surrogate pair in utf-8
		/// to check against see: http://www.fileformat.info/info/charset/UTF-8/list.htm</remarks>
		public static bool HasInvalidXmlCharacters(string str)
		{
			// Null or empty string are not invalid.
			if (str.IsNullOrEmpty()) {
				return false;
			}

			for (var index = 0; index < str.Length; index++)
			{
				var cInt = char.IsSurrogatePair(str, index) ? char.ConvertToUtf32(str, index) : str[index];

				// Utf-16 surrogate pairs are surrogate pair aware, meaning
				// one cannot treat them independently, must skip past 
				// low/high pair.
				// see: http://unicode.org/glossary/#surrogate_pair
				if (char.IsSurrogatePair(str, index))
				{
					// Together with the loop's own increment, this moves past both halves of the
					// pair, so the low half is not tested again as a lone surrogate.
					index++;
				}

				// Unicode declared permissible valid xml characters. 
				if (cInt == 0x0009 || // \t
					cInt == 0x000a || // \n
					cInt == 0x000d || // \r
					(cInt >= 0x0020 && cInt <= 0xd7ff) || // Everything up to low surrogate pair
					(cInt >= 0xe000 && cInt <= 0xfffd) || // One after last possible high surrogate to before enclosed BOM start
					(cInt >= 0x10000 && cInt <= 0x10ffff)) // Second surrogate pair
				{
					// Any code point outside these ranges is invalid. That includes control
					// characters such as 0x0000, lone surrogates, and 0xFFFE/0xFFFF.
					continue;
				}

				// The method stops at the first invalid character and does not scan the rest of
				// the string.
				return true;
			}

			return false;
		}

		/// <summary>
		/// A null or empty name adds nothing, so readers must treat a missing name attribute as
		/// unnamed. XElement.Add throws if the element already has a name attribute.
		/// </summary>
		public static void AddNameTo(this XElement ele, string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				ele.Add(new XAttribute("name", name));
			}
		}

		/// <summary>
		/// This adds the attribute without checking first, unlike DataToXml, so calling it on an
		/// element that already has assemblyQualifiedName throws.
		/// </summary>
		public static void AddAssemblyQualifiedName(this XElement ele, Type type)
		{
			ele.Add(new XAttribute("assemblyQualifiedName", type.GetAssemblyQualifiedName()));
		}

		public static string GetAssemblyQualifiedName(this XElement ele)
		{
			return ele.AttributeToString("assemblyQualifiedName");
		}

		/// <summary>
		/// Returns the reserialized string value type of the object.
		/// Useful for the assemblyQualifiedName of mono vs xna.
		/// </summary>
		public static string GetValueType(object data)
		{
			string tempValueType = null;

			// IXSerializable types map to their short Name without namespace or assembly, so two
			// types that share a name give the same string. Null, enums, collections and any type
			// not listed return null. char maps to "Utf16Char" rather than the CLR name.
			if (data is IXSerializable)        { tempValueType = data.GetType().Name; }
			else if (data is int)              { tempValueType = "Int32"; }
			else if (data is float)            { tempValueType = "Single"; }
			else if (data is double)           { tempValueType = "Double"; }
			else if (data is bool)             { tempValueType = "Boolean"; }
			else if (data is string)           { tempValueType = "String"; }
			else if (data is char)             { tempValueType = "Utf16Char"; }
			else if (data is byte)             { tempValueType = "Byte"; }
			else if (data is sbyte)            { tempValueType = "SByte"; }
			else if (data is short)            { tempValueType = "Int16"; }
			else if (data is ushort)           { tempValueType = "UInt16"; }
			else if (data is uint)             { tempValueType = "UInt32"; }
			else if (data is long)             { tempValueType = "Int64"; }
			else if (data is ulong)            { tempValueType = "UInt64"; }
			else if (data is decimal)          { tempValueType = "Decimal"; }
			else if (data is Rectangle)        { tempValueType = "Rectangle"; }
			else if (data is Point)            { tempValueType = "Point"; }
			else if (data is Vector2)          { tempValueType = "Vector2"; }
			else if (data is Vector3)          { tempValueType = "Vector3"; }
			else if (data is Vector4)          { tempValueType = "Vector4"; }
			else if (data is Color)            { tempValueType = "Color"; }
			else if (data is TimeSpan)         { tempValueType = "TimeSpan"; }
			else if (data is DateTime)         { tempValueType = "DateTime"; }
			else if (data is Guid)             { tempValueType = "Guid"; }

			return tempValueType;
		}

		/// <summary>
		/// Returns the reserialized string value type of the object.
		/// Useful for the assemblyQualifiedName of mono vs xna.
		/// </summary>
		public static string GetValueType(Type data)
		{
			string tempValueType = null;

			// For these value types and the sealed string type, IsAssignableFrom is true only for
			// the exact type. typeof(int?) therefore matches nothing and returns null, as does a
			// null Type argument. The IXSerializable test matches any type that implements the
			// interface, including interfaces derived from it.
			if (typeof(IXSerializable).IsAssignableFrom(data))        { tempValueType = data.Name; }
			else if (typeof(int).IsAssignableFrom(data))              { tempValueType = "Int32"; }
			else if (typeof(float).IsAssignableFrom(data))            { tempValueType = "Single"; }
			else if (typeof(double).IsAssignableFrom(data))           { tempValueType = "Double"; }
			else if (typeof(bool).IsAssignableFrom(data))             { tempValueType = "Boolean"; }
			else if (typeof(string).IsAssignableFrom(data))           { tempValueType = "String"; }
			else if (typeof(char).IsAssignableFrom(data))             { tempValueType = "Utf16Char"; }
			else if (typeof(byte).IsAssignableFrom(data))             { tempValueType = "Byte"; }
			else if (typeof(sbyte).IsAssignableFrom(data))            { tempValueType = "SByte"; }
			else if (typeof(short).IsAssignableFrom(data))            { tempValueType = "Int16"; }
			else if (typeof(ushort).IsAssignableFrom(data))           { tempValueType = "UInt16"; }
			else if (typeof(uint).IsAssignableFrom(data))             { tempValueType = "UInt32"; }
			else if (typeof(long).IsAssignableFrom(data))             { tempValueType = "Int64"; }
			else if (typeof(ulong).IsAssignableFrom(data))            { tempValueType = "UInt64"; }
			else if (typeof(decimal).IsAssignableFrom(data))          { tempValueType = "Decimal"; }
			else if (typeof(Rectangle).IsAssignableFrom(data))        { tempValueType = "Rectangle"; }
			else if (typeof(Point).IsAssignableFrom(data))            { tempValueType = "Point"; }
			else if (typeof(Vector2).IsAssignableFrom(data))          { tempValueType = "Vector2"; }
			else if (typeof(Vector3).IsAssignableFrom(data))          { tempValueType = "Vector3"; }
			else if (typeof(Vector4).IsAssignableFrom(data))          { tempValueType = "Vector4"; }
			else if (typeof(Color).IsAssignableFrom(data))            { tempValueType = "Color"; }
			else if (typeof(TimeSpan).IsAssignableFrom(data))         { tempValueType = "TimeSpan"; }
			else if (typeof(DateTime).IsAssignableFrom(data))         { tempValueType = "DateTime"; }
			else if (typeof(Guid).IsAssignableFrom(data))             { tempValueType = "Guid"; }

			return tempValueType;
		}
	}
}
