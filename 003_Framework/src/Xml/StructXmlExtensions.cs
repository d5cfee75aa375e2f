using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Galsavel.Framework.Integration;
using System.Globalization;
using System.Runtime.Serialization;

namespace Galsavel.Framework.Xml
{
  public static class StructXmlExtensions
  {
    #region Methods (47) 

    // Public Methods (47) 

    /// <summary>
    /// the Nullable Convert Extensions.
    /// </summary>
    /// <param name="nullable">The nullable.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml<T>(this Nullable<T> nullable, String name = null) where T : struct
    {
      var ele = XmlHelper.DataToXml(nullable, name);
      if (ele.Name != "Null")
        ele.Add(new XAttribute("nullable", true));
      else
      {
        var type = XmlHelper.GetValueType(typeof(T));
        if (!type.IsNullOrEmpty()) ele.Add(new XAttribute("type", type));
      }
      return ele;
    }


    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="nullable">The nullable.</param>
    /// <param name="xml">The XML.</param>
    public static Nullable<T> FromXml<T>(this Nullable<T> nullable, XElement xml) where T : struct
    {
      KeyValuePair<String, object> pp;
      if (typeof(T).IsEnum) pp = xml.Parse(typeof(T));
      else pp = xml.Parse();
      if (pp.Value == null) return null;
      return (T)Convert.ChangeType(pp.Value, typeof(T));
    }

    /// <summary>
    /// Vector2 Extensions.
    /// </summary>
    /// <param name="vector">The vector.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Vector2 vector, String name = null)
    {
      var ele = new XElement("Vector2",
        new XAttribute("x", vector.X),
        new XAttribute("y", vector.Y)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to vector2.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Vector2? ToVector2(this XElement ele)
    {
      if (ele.Attribute("x") != null && ele.Attribute("y") != null)
      {
        var x = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "x");
        var y = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "y");
        return new Vector2(x.Value, y.Value);
      }
      return null;
    }

    /// <summary>
    /// Converts to vector2.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Vector2 ToVector2(this XElement ele, Vector2 defaultValue)
    {
      var v = ele.ToVector2();
      if (v.HasValue) return v.Value;
      return defaultValue;
    }

    /// <summary>
    /// Converts to vector2.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToVector2(this XElement ele, ref Vector2 value)
    {
      var v = ele.ToVector2();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="v">The v.</param>
    /// <param name="ele">The ele.</param>
    public static Vector2 FromXml(this Vector2 v, XElement ele)
    {
      return ele.ToVector2(v);
    }

    /// <summary>
    /// Vector3 Extensions.
    /// </summary>
    /// <param name="vector">The vector.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Vector3 vector, String name = null)
    {
      var ele = new XElement("Vector3",
        new XAttribute("x", vector.X),
        new XAttribute("y", vector.Y),
        new XAttribute("z", vector.Z)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to vector3.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Vector3? ToVector3(this XElement ele)
    {
      if (ele.Attribute("x") != null && ele.Attribute("y") != null && ele.Attribute("z") != null)
      {
        var x = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "x");
        var y = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "y");
        var z = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "z");
        return new Vector3(x.Value, y.Value, z.Value);
      }
      return null;
    }

    /// <summary>
    /// Converts to vector3.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Vector3 ToVector3(this XElement ele, Vector3 defaultValue)
    {
      var v = ele.ToVector3();
      if (v.HasValue) return v.Value;
      return defaultValue;
    }

    /// <summary>
    /// Converts to vector3.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToVector3(this XElement ele, ref Vector3 value)
    {
      var v = ele.ToVector3();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="v">The v.</param>
    /// <param name="ele">The ele.</param>
    public static Vector3 FromXml(this Vector3 v, XElement ele)
    {
      return ele.ToVector3(v);
    }

    /// <summary>
    /// Vector4 Extensions.
    /// </summary>
    /// <param name="vector">The vector.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Vector4 vector, String name = null)
    {
      var ele = new XElement("Vector4",
        new XAttribute("x", vector.X),
        new XAttribute("y", vector.Y),
        new XAttribute("z", vector.Z),
        new XAttribute("w", vector.W)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to vector4.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Vector4? ToVector4(this XElement ele)
    {
      if (ele.Attribute("x") != null && ele.Attribute("y") != null && ele.Attribute("z") != null && ele.Attribute("w") != null)
      {
        var x = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "x");
        var y = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "y");
        var z = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "z");
        var w = XElementIntegralAttributeToNullable.AttributeToFloat(ele, "w");
        return new Vector4(x.Value, y.Value, z.Value, w.Value);
      }
      return null;
    }



    /// <summary>
    /// Converts to vector4.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Vector4 ToVector4(this XElement ele, Vector4 defaultValue)
    {
      var v = ele.ToVector4();
      if (v.HasValue) return v.Value;
      return defaultValue;
    }


    /// <summary>
    /// Converts to vector4.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToVector4(this XElement ele, ref Vector4 value)
    {
      var v = ele.ToVector4();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="v">The v.</param>
    /// <param name="ele">The ele.</param>
    public static Vector4 FromXml(this Vector4 v, XElement ele)
    {
      return ele.ToVector4(v);
    }


    #region Colors and Rects

    /// <summary>
    /// Colour Extensions.
    /// </summary>
    /// <param name="col">The col.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Color col, String name = null)
    {
      var ele = new XElement("Color",
        new XAttribute("r", col.R),
        new XAttribute("g", col.G),
        new XAttribute("b", col.B),
        new XAttribute("a", col.A)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to color.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Colour? ToColor(this XElement ele)
    {
      if (ele.Attribute("r") != null && ele.Attribute("g") != null && ele.Attribute("b") != null && ele.Attribute("a") != null)
      {
        var r = XElementIntegralAttributeToNullable.AttributeToInt(ele, "r");
        var g = XElementIntegralAttributeToNullable.AttributeToInt(ele, "g");
        var b = XElementIntegralAttributeToNullable.AttributeToInt(ele, "b");
        var a = XElementIntegralAttributeToNullable.AttributeToInt(ele, "a");
        return new Colour((byte)r.Value, (byte)g.Value, (byte)b.Value, (byte)a.Value);
      }
      return null;
    }

    /// <summary>
    /// Converts to color.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Colour ToColor(this XElement ele, Microsoft.Xna.Framework.Color defaultValue)
    {
      var c = ele.ToColor();
      if (c.HasValue) return c.Value;
      return (Colour)defaultValue;
    }

    /// <summary>
    /// Converts to color.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToColor(this XElement ele, ref Microsoft.Xna.Framework.Color value)
    {
      var v = ele.ToColor();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="c">The c.</param>
    /// <param name="ele">The ele.</param>
    public static Microsoft.Xna.Framework.Color ToColor(this Microsoft.Xna.Framework.Color c, XElement ele)
    {
      return ele.ToColor(c);
    }







    /// <summary>
    /// Rectangle Extensions.
    /// </summary>
    /// <param name="rect">The rect.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Rectangle rect, String name = null)
    {
      var ele = new XElement("Rectangle",
        new XAttribute("left", rect.X),
        new XAttribute("top", rect.Y),
        new XAttribute("width", rect.Width),
        new XAttribute("height", rect.Height)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to rectangle.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Rect? ToRectangle(this XElement ele)
    {
      if (ele == null) return null;
      if (ele.Attribute("left") != null && ele.Attribute("top") != null && ele.Attribute("width") != null && ele.Attribute("height") != null)
      {
        var left = XElementIntegralAttributeToNullable.AttributeToInt(ele, "left");
        var top = XElementIntegralAttributeToNullable.AttributeToInt(ele, "top");
        var width = XElementIntegralAttributeToNullable.AttributeToInt(ele, "width");
        var height = XElementIntegralAttributeToNullable.AttributeToInt(ele, "height");
        return new Rect(left.Value, top.Value, width.Value, height.Value);
      }
      return null;
    }

    /// <summary>
    /// Converts to rectangle.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Rect ToRectangle(this XElement ele, Rectangle defaultValue)
    {
      var r = ele.ToRectangle();
      if (r.HasValue) return r.Value;
      return (Rect)defaultValue;
    }

    /// <summary>
    /// Converts to rectangle.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToRectangle(this XElement ele, ref Rectangle value)
    {
      var v = ele.ToRectangle();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="rect">The rect.</param>
    /// <param name="ele">The ele.</param>
    public static Rectangle FromXml(this Rectangle rect, XElement ele)
    {
      return ele.ToRectangle(rect);
    }
    #endregion

    /// <summary>
    /// Points to XML.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Point point, String name = null)
    {
      var ele = new XElement("Point",
        new XAttribute("x", point.X),
        new XAttribute("y", point.Y)
        );
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to point.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Pnt? ToPoint(this XElement ele)
    {
      if (ele != null)
      {
        if (ele.Attribute("x") != null && ele.Attribute("y") != null)
        {
          var x = XElementIntegralAttributeToNullable.AttributeToInt(ele, "x");
          var y = XElementIntegralAttributeToNullable.AttributeToInt(ele, "y");
          return new Pnt(x.Value, y.Value);
        }
      }
      return null;
    }


    /// <summary>
    /// Converts to point.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Pnt ToPoint(this XElement ele, Point defaultValue)
    {
      var c = ele.ToPoint();
      if (c.HasValue) return c.Value;
      return (Pnt)defaultValue;
    }


    /// <summary>
    /// Converts to point.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToPoint(this XElement ele, ref Point value)
    {
      var v = ele.ToPoint();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="ele">The ele.</param>
    public static Point FromXml(this Point point, XElement ele)
    {
      return ele.ToPoint(point);
    }


    /// <summary>
    /// Converts to XML.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <param name="name">The name.</param>
    /// <param name="allowUnspecified">if set to <c>true</c> [allow unspecified].</param>
    public static XElement ToXml(this DateTime date, String name = null, Boolean allowUnspecified = false)
    {
      if (!allowUnspecified && date.Kind == DateTimeKind.Unspecified)
        throw new SerializationException("Could not serialize DateTime value to Xml: serializing DateTime values with a Kind of DateTimeKind.Unspecified is unwise. If you wish to serialize this type of value set the allowUnspecified argument to true.");
      var ele = new XElement("DateTime");
      ele.Add(date.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
      ele.Add(new XAttribute("kind", date.Kind.ToStringInvariant()));
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to DateTime.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static DateTime? ToDateTime(this XElement ele)
    {
      DateTime date;
      if (!ele.Value.IsNullOrEmpty() && DateTime.TryParse(ele.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
      {
        var attKind = ele.Attribute("kind");
        DateTimeKind kind;
        if (attKind == null || attKind.Value.IsNullOrEmpty() || !Enum.TryParse<DateTimeKind>(attKind.Value, out kind))
        {
          //if the Xml specifies that the DateTime was in UTC then it must be kind
          if (ele.Value.ToLowerInvariant().EndsWith("z")) kind = DateTimeKind.Utc;
          //if the Xml didn't specify and the length of the string is the same length as a full universally sortable DateTime string then the kind must be unspecified
          else if (ele.Value.Trim().Length == 27) kind = DateTimeKind.Unspecified;
          //if none of the above then the xml just doesn't specify the kind, we should assume whatever the machine is at the moment
          else kind = DateTimeKind.Local;
        }
        if (kind == DateTimeKind.Local)
        {
          if (date.Kind == DateTimeKind.Local) return date;
          if (date.Kind == DateTimeKind.Unspecified) return DateTime.SpecifyKind(date, DateTimeKind.Local);
          if (date.Kind == DateTimeKind.Utc) return date.ToLocalTime();
        }
        else if (kind == DateTimeKind.Utc)
        {
          if (date.Kind == DateTimeKind.Local) return date.ToUniversalTime();
          if (date.Kind == DateTimeKind.Unspecified) return DateTime.SpecifyKind(date, DateTimeKind.Utc);
          if (date.Kind == DateTimeKind.Utc) return date;
        }
        else return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
      }
      return null;
    }

    /// <summary>
    /// Converts to datetime.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static DateTime ToDateTime(this XElement ele, DateTime defaultValue)
    {
      DateTime? date = ele.ToDateTime();
      if (date.HasValue) return date.Value;
      return defaultValue;
    }

    /// <summary>
    /// Converts to datetime.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToDateTime(this XElement ele, ref DateTime value)
    {
      DateTime? v = ele.ToDateTime();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="span">The span.</param>
    /// <param name="ele">The ele.</param>
    public static DateTime FromXml(this DateTime span, XElement ele)
    {
      return ele.ToDateTime(span);
    }


    /// <summary>
    /// Converts to XML.
    /// </summary>
    /// <param name="time">The time.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this TimeSpan time, String name = null)
    {
      var ele = new XElement("TimeSpan", new XAttribute("duration", time.ToString(null, CultureInfo.InvariantCulture)));
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to timespan.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static TimeSpan? ToTimeSpan(this XElement ele)
    {
      TimeSpan duration;
      if (ele.Attribute("duration") != null && TimeSpan.TryParse(XElementIntegralAttributeToNullable.AttributeToString(ele, "duration"), CultureInfo.InvariantCulture, out duration))
        return duration;
      return null;
    }

    /// <summary>
    /// Converts to timespan.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static TimeSpan ToTimeSpan(this XElement ele, TimeSpan defaultValue)
    {
      TimeSpan? t = ele.ToTimeSpan();
      if (t.HasValue) return t.Value;
      return defaultValue;
    }

    /// <summary>
    /// Converts to timespan.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToTimeSpan(this XElement ele, ref TimeSpan value)
    {
      TimeSpan? v = ele.ToTimeSpan();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="span">The span.</param>
    /// <param name="ele">The ele.</param>
    public static TimeSpan FromXml(this TimeSpan span, XElement ele)
    {
      return ele.ToTimeSpan(span);
    }


    /// <summary>
    /// Converts to XML.
    /// </summary>
    /// <param name="guid">The GUID.</param>
    /// <param name="name">The name.</param>
    public static XElement ToXml(this Guid guid, String name = null)
    {
      var ele = new XElement("Guid", new XAttribute("id", guid.ToString(null, CultureInfo.InvariantCulture)));
      XmlHelper.AddNameTo(ele, name);
      return ele;
    }

    /// <summary>
    /// Converts to guid.
    /// </summary>
    /// <param name="ele">The ele.</param>
    public static Guid? ToGuid(this XElement ele)
    {
      if (ele.Attribute("id") != null)
        return new Guid(XElementIntegralAttributeToNullable.AttributeToString(ele, "id"));
      return null;
    }

    /// <summary>
    /// Converts to guid.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="defaultValue">The default value.</param>
    public static Guid ToGuid(this XElement ele, Guid defaultValue)
    {
      Guid? t = ele.ToGuid();
      if (t.HasValue) return t.Value;
      return defaultValue;
    }

    /// <summary>
    /// Converts to guid.
    /// </summary>
    /// <param name="ele">The ele.</param>
    /// <param name="value">The value.</param>
    public static void ToGuid(this XElement ele, ref Guid value)
    {
      Guid? v = ele.ToGuid();
      if (v.HasValue)
        value = v.Value;
    }

    /// <summary>
    /// Froms the XML.
    /// </summary>
    /// <param name="span">The span.</param>
    /// <param name="ele">The ele.</param>
    public static Guid FromXml(this Guid span, XElement ele)
    {
      return ele.ToGuid(span);
    }


    #endregion Methods 
  }
}
