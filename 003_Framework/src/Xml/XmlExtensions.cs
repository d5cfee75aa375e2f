/*
 * Reads serialized values back out of XML elements. Parse picks a typed reader from the element's
 * local name and pairs its result with the element's "name" attribute. ParseElements folds every
 * child of a root into a dictionary through Parse. ElementByName and HasNamedElements find
 * children by that same "name" attribute. Element names that Parse does not recognise come back as
 * the element itself, so callers can interpret them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
namespace Galsavel.Framework.Xml
{
  public static class XmlExtensions
  {
    #region Methods (7) 

    // Public Methods (7) 

    /// <summary>
    /// Determines whether the specified ele has attribute.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="name">The name.</param>
    public static Boolean HasAttribute(this XElement ele, String name)
    {
      return ele.Attribute(name) != null;
    }

    /// <summary>
    /// Gets the name attribute.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static String GetNameAttribute(this XElement ele)
    {
      // Stays null when the element has no attributes or no "name" attribute, so callers must
      // accept a null result.
      String name = null;
      if (ele.HasAttributes)
      {
        XAttribute attName = ele.Attribute("name");
        if (attName != null) name = attName.Value;
      }
      return name;
    }

    /// <summary>
    /// Parses the elements.
    /// </summary>
    /// <param name="root">The root.</param>
    public static Dictionary<string, object> ParseElements(this XElement root)
    {
      var dict = new Dictionary<string, object>();
      // A root without child elements gives an empty dictionary, not null.
      if (!root.HasElements) return dict;
      foreach (var ele in root.Elements())
      {
        var q = ele.Parse();
        // The indexer overwrites, so when two children share a name the later one wins. Each child
        // needs a "name" attribute, because a Dictionary key cannot be null.
        dict[q.Key] = q.Value;
      }
      return dict;
    }

    /// <summary>
    /// Parses the specified ele.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="enumType">Type of the enum.</param>
    public static KeyValuePair<String, object> Parse(this XElement ele, Type enumType = null)
    {
      // Same lookup as GetNameAttribute. The key of the returned pair is null when the attribute
      // is absent.
      String name = null;
      if (ele.HasAttributes)
      {
        XAttribute attName = ele.Attribute("name");
        if (attName != null) name = attName.Value;
      }
      // Matching uses LocalName, so an XML namespace on the element does not change which reader
      // is chosen.
      switch (ele.Name.LocalName)
      {
        case "Rectangle":
          // When enumType is given, it also serves as the target type for converting a rectangle.
          // The same holds for Point below.
          if (enumType != null) return new KeyValuePair<String, object>(name, Convert.ChangeType(ele.ToRectangle(), enumType));
          return new KeyValuePair<String, object>(name, ele.ToRectangle());

        case "Vector2": return new KeyValuePair<String, object>(name, ele.ToVector2());
        case "Vector3": return new KeyValuePair<String, object>(name, ele.ToVector3());
        case "Vector4": return new KeyValuePair<String, object>(name, ele.ToVector4());

        case "Byte": return new KeyValuePair<String, object>(name, ele.ToByte());
        case "SByte": return new KeyValuePair<String, object>(name, ele.ToSByte());
        case "Utf16Char": return new KeyValuePair<String, object>(name, ele.ToChar());
        case "Int16": return new KeyValuePair<String, object>(name, ele.ToShort());
        case "UInt16": return new KeyValuePair<String, object>(name, ele.ToUShort());
        case "Int32": return new KeyValuePair<String, object>(name, ele.ToInt());
        case "UInt32": return new KeyValuePair<String, object>(name, ele.ToUInt());
        case "Int64": return new KeyValuePair<String, object>(name, ele.ToLong());
        case "UInt64": return new KeyValuePair<String, object>(name, ele.ToULong());
        case "Decimal": return new KeyValuePair<String, object>(name, ele.ToDecimal());
        case "Single": return new KeyValuePair<String, object>(name, ele.ToFloat());
        case "Double": return new KeyValuePair<String, object>(name, ele.ToDouble());
        case "Boolean": return new KeyValuePair<String, object>(name, ele.ToBool());
        case "String": return new KeyValuePair<String, object>(name, ele.ToCulturedString());
        case "Vector2I": return new KeyValuePair<String, object>(name, new Vector2I().FromXml(ele));
        case "Vector2D": return new KeyValuePair<String, object>(name, new Vector2D().FromXml(ele));
        case "Vector3D": return new KeyValuePair<String, object>(name, new Vector3D().FromXml(ele));
        case "TimeSpan": return new KeyValuePair<string, object>(name, ele.ToTimeSpan());
        case "DateTime": return new KeyValuePair<string, object>(name, ele.ToDateTime());
        case "Guid": return new KeyValuePair<string, object>(name, ele.ToGuid());
        case "Color": return new KeyValuePair<string, object>(name, ele.ToColor());
        case "Point":
          if (enumType != null) return new KeyValuePair<string, object>(name, Convert.ChangeType((Point)ele.ToPoint(), enumType));
          return new KeyValuePair<string, object>(name, ele.ToPoint());
        case "Enum":
          // The boolean argument is passed straight through to ToEnum along with the caller's
          // type.
          if (enumType != null) return new KeyValuePair<string, object>(name, ele.ToEnum(enumType, true));
          return new KeyValuePair<string, object>(name, ele); //we can't return this properly - so that user can implement handling service to parse the enum - return the element instead.
        case "XmlBinaryBlob": return new KeyValuePair<String, object>(name, new XmlBinaryBlob().FromXml(ele));
        // Parse gives a null value for an element named "Null", which is how FromXml on a nullable
        // ends up returning null.
        case "Null":
          return new KeyValuePair<string, object>(name, null);
        // Unrecognised names return the raw element, so callers must check the value's type before
        // casting.
        default:
          return new KeyValuePair<string, object>(name, ele);
      }
    }

    /// <summary>
    /// Elements the name of the by.
    /// </summary>
    /// <param name="xml">The XML.</param>
    /// <param name="name">The name.</param>
    public static XElement ElementByName(this XElement xml, String name)
    {
      // Returns the first direct child whose "name" attribute equals name, or null. With a null
      // name, a child that has no "name" attribute also matches, because GetNameAttribute returns
      // null for it.
      return xml.Elements().Where(ele => ele.GetNameAttribute() == name).FirstOrDefault();
    }

    /// <summary>
    /// Determines whether the specified XML is null.
    /// </summary>
    /// <param name="xml">The XML.</param>
    public static Boolean IsNull(this XElement xml)
    {
      // Treats a missing element and an element named "Null" the same, matching the "Null" case in
      // Parse.
      return (xml == null || xml.Name.LocalName == "Null");
    }

    /// <summary>
    /// Determines whether [has named elements] [the specified XML].
    /// </summary>
    /// <param name="xml">The XML.</param>
    /// <param name="names">The names.</param>
    public static Boolean HasNamedElements(this XElement xml, params String[] names)
    {
      // Stops at the first name without a matching child and returns false. An empty names array
      // returns true, because the loop never runs.
      for (var i = 0; i < names.Length; i++)
      {
        if (xml.ElementByName(names[i]) == null) return false;
      }
      return true;
    }
    #endregion Methods 
  }
}
