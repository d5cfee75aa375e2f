/*
 * Stores arbitrary values under string keys and round-trips them through XML. ToXml writes each
 * pair as an Entry element holding a Key and a Value. The Value is tagged with the runtime type of
 * an IXSerializable, the type of an enum, the element type of a list, or the key and value types
 * of a dictionary. FromXml reads those tags back: a serializable type is instantiated and filled,
 * and list and dictionary tags close the private MakeList or MakeDict generic through reflection.
 * Anything else is parsed directly, and the collection interfaces all delegate to one inner
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities {
  public class MetaInformation : IDictionary<string, object>, IXSerializable<MetaInformation>
  {
    /// <summary>
    /// Backing store for every collection member; it uses the default string comparer, so key
    /// lookups are case-sensitive.
    /// </summary>
    private Dictionary<string, object> values;
    /// <summary>
    /// Open generic definitions of MakeList and MakeDict, closed at load time with types read from
    /// XML attributes.
    /// </summary>
    private static MethodInfo listCreateMethod, dictCreateMethod;

    /// <summary>
    /// Finds the helpers by exact name among non-public static methods, so renaming either leaves
    /// its field null and makes the matching FromXml branch fail.
    /// </summary>
    static MetaInformation() {
      MethodInfo [] smis = typeof(MetaInformation).GetMethods(BindingFlags.NonPublic | BindingFlags.Static);
      foreach (var mi in smis) {
        if (mi.Name == "MakeList") {
          listCreateMethod = mi;
        }
        if (mi.Name == "MakeDict") {
          dictCreateMethod = mi;
        }
      }
    }
    
    public MetaInformation() {
      values = new Dictionary<string, object>();
    }

    /// <summary>
    /// Adds or overwrites one entry per child element and keeps existing entries the XML does not
    /// mention, so on a populated instance it merges rather than replaces. ToXml writes at most one
    /// type tag per Value, so the order of these checks only matters for hand-written XML.
    /// </summary>
    public MetaInformation FromXml(XElement xml) {
      foreach (XElement element in xml.Elements()) {
        // Only the first child of Key and the first child of Value are read, and the key is turned
        // back into its string form.
        var keyElement = element.Element("Key").Elements().FirstOrDefault();
        var valueElement = element.Element("Value");
        var dataElement = valueElement.Elements().FirstOrDefault();
        object data;
        if (valueElement.HasAttribute("serializableType")) {
          var iserialValue =
            (IXSerializable)
              TypeHelper.CreateInstance(valueElement.AttributeToString("serializableType"));
          // The instance is created from the stored type name and fills itself, and whatever
          // FillFromXml returns becomes the stored value.
          data = iserialValue.FillFromXml(dataElement);
        }
        else if (valueElement.HasAttribute("dictKeyType") && valueElement.HasAttribute("dictValType")) {
          var dictKeyType = TypeHelper.GetType(valueElement.AttributeToString("dictKeyType"));
          var dictValType = TypeHelper.GetType(valueElement.AttributeToString("dictValType"));
          // Example: dictKeyType string and dictValType int close the helper as
          // MakeDict<string,int>, which is then invoked statically with the data element.
          var mi = dictCreateMethod.MakeGenericMethod(dictKeyType, dictValType);
          data = mi.Invoke(null, new object[] { dataElement });
        }
        else if (valueElement.HasAttribute("listType")) {
          var listType = TypeHelper.GetType(valueElement.AttributeToString("listType"));
          var mi = listCreateMethod.MakeGenericMethod(listType);
          data = mi.Invoke(null, new object[] { dataElement });
        }
        else {
          // With no container tag, the value is parsed directly, and the enum type is passed only
          // when enumType was written so the parser can restore the enum.
          Type enumType = null;
          if (valueElement.HasAttribute("enumType")) {
            enumType = TypeHelper.GetType(valueElement.AttributeToString("enumType"));
          }
          data = dataElement.Parse(enumType).Value;
          // Rect and Pnt results become XNA Rectangle and Point through a dynamic cast, which uses
          // a conversion that the runtime type defines.
          if (data is Rect) {
            data = (Rectangle) (dynamic) data;
          }
          if (data is Pnt) {
            data = (Point) (dynamic) data;
          }
        }
        this[keyElement.ToInvariantString()] = data;
      }
      return this;
    }

    /// <summary>
    /// Called only through reflection from FromXml; it fills a new list from the element's
    /// contents.
    /// </summary>
    private static List<T> MakeList<T>(XElement data) {
      var list = new List<T>();
      list.FromXml(data);
      return list;
    }

    private static Dictionary<K,V> MakeDict<K,V>(XElement data) {
      var result = new Dictionary<K,V>();
      result.FromXml(data);
      return result;
    }

    public object FillFromXml(XElement xml) {
      return FromXml(xml);
    }

    public XElement ToXml(string name = null) {
      var result = new XElement("MetaInformation");
      result.AddNameTo(name);
      foreach (var kvp in values) {
        var container = new XElement("Entry");
        var key = new XElement("Key");
        var value = new XElement("Value");
        var keyXml = kvp.Key.ToXml();
        key.Add(keyXml);
        // The dynamic cast picks the DataToXml overload that matches the value's runtime type
        // rather than object.
        var valueXml = (XElement) XmlHelper.DataToXml((dynamic) kvp.Value);
        value.Add(valueXml);

        // At most one tag is written, so an IXSerializable that is also a list keeps only
        // serializableType; strings, numbers and similar values get no tag.
        if (kvp.Value is IXSerializable) {
          var valueType = kvp.Value.GetType();
          value.Add(new XAttribute("serializableType", valueType.GetAssemblyQualifiedName()));
        }
        else if (kvp.Value is Enum) {
          var enumType = kvp.Value.GetType();
          value.Add(new XAttribute("enumType", enumType.GetAssemblyQualifiedName()));
        }
        else if (kvp.Value is IList) {
          var listType = kvp.Value.GetType();
          // For a List<T> this records T, written assembly-qualified so TypeHelper can resolve it
          // on load.
          value.Add(new XAttribute("listType", listType.GetGenericArguments()[0].GetAssemblyQualifiedName()));
        }
        else if (kvp.Value is IDictionary) {
          var dictType = kvp.Value.GetType();
          value.Add(new XAttribute("dictKeyType", dictType.GetGenericArguments()[0].GetAssemblyQualifiedName()));
          value.Add(new XAttribute("dictValType", dictType.GetGenericArguments()[1].GetAssemblyQualifiedName()));
        }

        container.Add(key);
        container.Add(value);
        result.Add(container);
      }
      return result;
    }

    #region IDictionary\<string,object\> Members

    public bool ContainsKey(string key) {
      return values.ContainsKey(key);
    }

    public bool TryGetValue(string key, out object result) {
      return values.TryGetValue(key, out result);
    }

    bool IDictionary<string, object>.TryGetValue(string key, out object value) {
      return TryGetValue(key, out value);
    }

    public bool Remove(string key) {
      return values.Remove(key);
    }

    /// <summary>
    /// Throws on a duplicate key, unlike the indexer setter, which overwrites.
    /// </summary>
    public void Add(string section, object value) {
      values.Add(section, value);
    }

    public ICollection<string> Keys => values.Keys;

    public ICollection<object> Values => values.Values;

    #endregion

    #region ICollection\<KeyValuePair\<string,object\>\> Members

    void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) {
      ((ICollection<KeyValuePair<string, object>>)values).Add(item);
    }

    public void Clear() {
      values.Clear();
    }

    bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) {
      return ((ICollection<KeyValuePair<string,object>>)values).Contains(item);
    }

    void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) {
      ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
    }

    public int Count {
      get { return values.Count; }
    }

    bool ICollection<KeyValuePair<string, object>>.IsReadOnly {
      get { return ((ICollection<KeyValuePair<string, object>>)values).IsReadOnly; }
    }

    bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) {
      return ((ICollection<KeyValuePair<string, object>>)values).Remove(item);
    }

    #endregion

    #region IEnumerable Members

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
      return ((IEnumerable<KeyValuePair<string, object>>)values).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return ((IEnumerable<KeyValuePair<string, object>>)values).GetEnumerator();
    }

    /// <summary>
    /// A missing key yields null instead of the KeyNotFoundException a Dictionary throws, so a
    /// stored null and an absent key look alike; use ContainsKey to tell them apart.
    /// </summary>
    public object this[string key] {
      get {
        object result;
        if (values.TryGetValue(key, out result)) {
          return result;
        }
        else {
          return null;
        }
      }
      set {
        values[key] = value;
      }
    }

    #endregion

    /// <summary>
    /// Routes through the public indexer, so callers using IDictionary also get null for missing
    /// keys.
    /// </summary>
    object IDictionary<string, object>.this[string a] {
      get { return this[a]; }
      set { this[a] = value; }
    }

    ICollection<object> IDictionary<string, object>.Values => Values;

    IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator() {
      return GetEnumerator();
    }

  }
}
