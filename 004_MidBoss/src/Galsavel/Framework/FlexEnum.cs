using System;
using System.Xml.Linq;
using Galsavel.Framework.Xml;

namespace Galsavel.Framework
{
	/// <summary>
	/// An enumeration whose values are strings, so that a subclass can add values of its own: each value is a
	/// static readonly instance of the subclass T. Two instances are equal when their values are.
	/// </summary>
	public abstract class FlexEnum<T> : IEquatable<FlexEnum<T>>, IXSerializable<T> where T : FlexEnum<T>
	{
		protected FlexEnum(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }

		public override string ToString()
		{
			return Value;
		}

		public bool Equals(FlexEnum<T> other)
		{
			return (object)other != null && string.Equals(Value, other.Value, StringComparison.Ordinal);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FlexEnum<T>);
		}

		public override int GetHashCode()
		{
			return Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);
		}

		public static bool operator ==(FlexEnum<T> a, FlexEnum<T> b)
		{
			if (ReferenceEquals(a, b))
				return true;
			return (object)a != null && a.Equals(b);
		}

		public static bool operator !=(FlexEnum<T> a, FlexEnum<T> b)
		{
			return !(a == b);
		}

		public static explicit operator string(FlexEnum<T> value)
		{
			return value?.Value;
		}

		public XElement ToXml(string name = null)
		{
			XElement xml = new XElement("FlexEnum");
			XmlHelper.AddNameTo(xml, name);
			xml.Add(new XAttribute("value", Value ?? ""));
			return xml;
		}

		public T FromXml(XElement xml)
		{
			XAttribute value = xml?.Attribute("value");
			if (value == null)
				throw new FormatException("Element '" + xml?.Name + "' holds no value for " + typeof(T).Name + ".");
			Value = value.Value;
			return (T)this;
		}

		public object FillFromXml(XElement xml)
		{
			return FromXml(xml);
		}
	}
}
