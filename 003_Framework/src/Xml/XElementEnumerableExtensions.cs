/*
 * Extension methods that turn arrays, dictionaries and other sequences into XElement trees. Each
 * item is handed to XmlHelper.DataToXml, and the finished element is tagged through
 * XmlHelper.AddNameTo. Arrays reuse the sequence form and then gain shape attributes. Null input
 * goes straight to DataToXml with the name.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml.Linq;


namespace Galsavel.Framework.Xml
{
	public static class IEnumerableToXml
	{
		public static XElement ToXml(this Array array, string name = null)
		{

			// The cast picks the IEnumerable overload; calling ToXml on the Array itself would
			// bind back to this method and recurse without end.
			var element = ((IEnumerable)array).ToXml(name);

			// A result named Null is returned as is, without being renamed to Array or given shape
			// attributes.
			if (element.Name == "Null") {
				return element;
			}

			// Set tag to Array with start tag having multi-dimension attributes

			element.Name = "Array";

			// dimensions=N 

			element.Add (new XAttribute ("dimensions", array.Rank.ToString (CultureInfo.InvariantCulture)));

			// Elements were enumerated flat, so the shape lives in attributes: an int[2,3] gives
			// six children with dimensions=2, size0=2 and size1=3.
			for (int rankIndex = 0; rankIndex < array.Rank; ++rankIndex) {

				// length: sizeN="N"  for example: size0="4" size1="2"
				element.Add (new XAttribute ("size" + rankIndex, array.GetLength (rankIndex).ToString (CultureInfo.InvariantCulture)));

				// lowerboundN="N" only when the lower bound is not zero, for example: lowerbound1="2"
				if (array.GetLowerBound (rankIndex) != 0)
					element.Add (new XAttribute ("lowerbound" + rankIndex, array.GetLowerBound (rankIndex).ToString (CultureInfo.InvariantCulture)));
			}

			return element;
		}

		public static XElement ToXml(this IDictionary dictionary, string name = null)
		{
			if (dictionary == null) {
				return XmlHelper.DataToXml(dictionary, name);
			}

			XElement tag = new XElement ("Dictionary");

			// Each key becomes an Entry holding Key and Value wrappers, in the order the Keys
			// collection yields them.
			foreach(var key in dictionary.Keys) {
				var value = dictionary [key];

				XElement entryElement = new XElement ("Entry");

				XElement element = new XElement ("Key");
				element.Add (XmlHelper.DataToXml (key, null));
				entryElement.Add (element);

				element = new XElement ("Value");
				element.Add (XmlHelper.DataToXml (value, null));
				entryElement.Add (element);

				tag.Add(entryElement);
			}

			XmlHelper.AddNameTo (tag, name);
			return tag;

		}


		public static XElement ToXml(this IEnumerable collection, string name = null) 
		{
			if (collection == null) {
				return XmlHelper.DataToXml(collection, name);
			}

			XElement tag = new XElement ("Enumeration");	

			foreach(var value in collection) {
				tag.Add(XmlHelper.DataToXml(value, null));
			}

			XmlHelper.AddNameTo (tag, name);
			return tag;
		}
	}
}
