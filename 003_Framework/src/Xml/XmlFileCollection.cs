/*
 * Keeps a string-keyed dictionary of elements in step with an XML tree whose root is named
 * "XmlFileCollection". Each entry becomes a child element named by its key that wraps the value.
 * Add, Remove and Clear update both the dictionary and the tree, so Save can write the tree
 * directly; Load clears both and rebuilds them.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using System.Collections.Generic;

using System.Linq;

namespace Galsavel.Framework.Xml
{
	public class XmlFileCollection : IDictionary<string, XElement>
	{
		private Dictionary<string, XElement> dict;

		private XElement root;

		private string rootName = "XmlFileCollection";

		public XmlFileCollection()
		{
			dict = new Dictionary<string, XElement>();
			root = new XElement(rootName);
		}

		public void Save(string file, bool safe = true)
		{
			XmlFile.SaveToFile(file, root, null, safe, false);
		}

		public void Load(string file, bool safe = true)
		{
			XElement xml = XmlFile.LoadFromFile(file, safe);

			// When no element comes back from the file, nothing is cleared and the current entries
			// stay.
			if (xml != null)
			{
				Load(xml);
			}
		}

		public void Load(XElement xml)
		{
			Clear();

			if (xml.Name != rootName)
			{
				throw new XmlFormatException(string.Format("Invalid root name '{0}' for XmlFileCollection,"
				+ " expected '{1}'.", xml.Name, rootName));
			}

			foreach (XElement child in xml.Elements())
			{
				if (child.HasElements)
				{
					// Only a copy of the first child element of each wrapper is kept, and a
					// wrapper with no child elements loads as a null value; for example,
					// <a><b/><c/></a> loads as key "a" holding <b/>.
					Add(child.Name.ToString(), new XElement(child.Elements().ElementAt(0)));
				}
				else
				{
					Add(child.Name.ToString(), null);
				}
			}
		}

		#region IDictionary implementation

		public void Add(string key, XElement value)
		{
			// The dictionary is updated first, so a duplicate key throws before the tree changes
			// and the two stay in step.
			dict.Add(key, value);

			XElement k = new XElement(key);
			k.Add(value);
			root.Add(k);
		}

		public bool ContainsKey(string key)
		{
			return dict.ContainsKey(key);
		}

		public ICollection<string> Keys
		{
			get
			{
				return dict.Keys;
			}
		}

		public bool Remove(string key)
		{
			if (dict.Remove(key))
			{
				// Keys are unique, so the first wrapper with this name is the one for this key.
				root.Element(key).Remove();
				return true;
			}

			return false;
		}

		public bool TryGetValue(string key, out XElement value)
		{
			return dict.TryGetValue(key, out value);
		}

		public ICollection<XElement> Values
		{
			get
			{
				return dict.Values;
			}
		}

		public XElement this[string key]
		{
			get
			{
				return dict[key];
			}
			set
			{
				if (dict.ContainsKey(key))
				{
					// Replacing an entry removes its wrapper and adds a new one, so the entry
					// moves to the end of the saved tree.
					Remove(key);
				}

				Add(key, value);
			}
		}

		#endregion

		#region ICollection implementation

		public void Add(KeyValuePair<string, XElement> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			dict.Clear();
			root.RemoveAll();
		}

		public bool Contains(KeyValuePair<string, XElement> item)
		{
			return dict.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, XElement>[] array, int arrayIndex)
		{
			foreach (KeyValuePair<string, XElement> kv in dict)
			{
				array[arrayIndex++] = kv;
			}
		}

		public int Count
		{
			get
			{
				return dict.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(KeyValuePair<string, XElement> item)
		{
			return Remove(item.Key);
		}

		#endregion

		#region IEnumerable implementation

		public IEnumerator<KeyValuePair<string, XElement>> GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		#endregion

		#region IEnumerable implementation

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		#endregion
	}
}
