using System;

using Galsavel.Framework.Xml.Auto;

namespace Galsavel.Framework.Xml
{
	/// <summary>
	/// This attribute can be used to mark if a type is recursively serializable to Xml, if no
	/// serialization method is implemented in AutoSerialize. This has the effect of making
	/// the data type marked up be pulled within the Auto Serializaition system.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class Saved : Attribute { }

	/// <summary>
	/// This attribute can be used to mark a field that should not be serialized.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class Unsaved : Attribute { }
}
