using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;

using Galsavel.Framework.Xml;

namespace Galsavel.Framework.Xml
{
	public static class XElementToICollection
	{
		static XElementToICollection()
		{
			// Cache MethodInfo's needed for reflection.
			var methods = typeof(XElementToICollection).GetMethods(
				BindingFlags.Static | BindingFlags.NonPublic);

			foreach (var method in methods)
			{
				if (method.Name == "CollectionFromXml")
				{
					collectionMethod = method;
				}

				if (method.Name == "DictionaryFromXml")
				{
					dictionaryMethod = method;
				}
			}
		}

		public static Array FromXml(this Array array, XElement ele)
		{
			if (ele.Name == "Null")
			{
				return null;
			}

			// Treat as regular array.
			var rank = array.Rank;
			var dimensions = new int[rank];
			var lowerbounds = new int[rank];
			var addresser = new int[rank];

			for (var i = 0; i < rank; i++)
			{
				dimensions[i] = array.GetLength(i);
				lowerbounds[i] = array.GetLowerBound(i);
				addresser[i] = lowerbounds[i];
			}

			var itemType = array.GetType().GetElementType();
			var constructedMethod = collectionMethod.MakeGenericMethod(itemType);

			// Construct a list for the deserialization.
			var listType = typeof(List<>).MakeGenericType(itemType);
			var listObject = Activator.CreateInstance(listType);
			listObject = constructedMethod.Invoke(null, new object[] { listObject, ele });
			foreach (var item in (IEnumerable)listObject)
			{
				// Add to array
				array.SetValue(item, addresser);

				// Addressing for multidimensional arrays
				var idx = dimensions.Length - 1;
				addresser[idx]++;

				while (addresser[idx] == dimensions[idx] + lowerbounds[idx]) {
					addresser[idx] = lowerbounds[idx];
					idx--;

					if (idx < 0) {
						break;
					}

					addresser[idx]++;
				}
			}

			return array;
		}

		public static Dictionary<K, V> FromXml<K, V>(this Dictionary<K, V> dictionary, XElement ele)
		{
			if (ele.Name == "Null")
			{
				return null;
			}
			foreach (var c in ele.Elements())
			{
				K key;
				V value;
				// check if key and value child exists, if not invalid xml
				var keyElement = c.Element("Key");
				if (keyElement == null || !keyElement.HasElements)
				{
					throw new KeyNotFoundException();
				}

				try
				{
					key = ReadInstance<K>(keyElement.Elements().ElementAt(0));
				}
				catch (XmlToCollectionException ex)
				{
					throw new XmlToCollectionException(
						string.Format(
							"Could not deserialize key in " +
							"Dictionary of type '<{0}, {1}>' from xml: {2}.",
							typeof(K).FullName, typeof(V).FullName, ex.Message), ex);
				}

				var valueElement = c.Element("Value");

				if (valueElement == null || !valueElement.HasElements)
				{
					if (Nullable.GetUnderlyingType(typeof(V)) == null)
					{
						// Value is not nullable and it has a null value, this means invalid xml and an exception
						// must be thrown.
						throw new ArgumentNullException();
					}

					// Value is nullable and it is null.
					value = default(V);
				}
				else
				{
					try
					{
						value = ReadInstance<V>(valueElement.Elements().ElementAt(0));
					}
					catch (XmlToCollectionException ex)
					{
						throw new XmlToCollectionException(
							string.Format(
								"Could not deserialize value in " +
								"Dictionary of type '<{0}, {1}>' from xml: {2}.",
								typeof(K).FullName, typeof(V).FullName, ex.Message), ex);
					}
				}

				dictionary[key] = value;
			}

			return dictionary;
		}

		private static MethodInfo collectionMethod;

		private static MethodInfo dictionaryMethod;

		private static Dictionary<K, V> DictionaryFromXml<K, V>(
			this Dictionary<K, V> dictionary,
			XElement ele)
		{
			return dictionary.FromXml(ele);
		}

		public static ICollection<T> FromXml<T>(this ICollection<T> collection, XElement ele)
		{
			if (ele.Name == "Null")
			{
				return null;
			}

			foreach (var c in ele.Elements())
			{
				try
				{
					collection.Add(ReadInstance<T>(c));
				}
				catch (XmlToCollectionException ex)
				{
					throw new XmlToCollectionException(
						string.Format(
							"Could not deserialize ICollection of type '{0}' from xml: {1}.",
							typeof(T).FullName, ex.Message), ex);
				}
			}

			return collection;
		}

		private static ICollection<T> CollectionFromXml<T>(
			this ICollection<T> collection,
			XElement ele)
		{
			return collection.FromXml(ele);
		}

		private static T ReadInstance<T>(XElement item)
		{
			// If the type implements IXSerializable
			if (typeof(IXSerializable).IsAssignableFrom(typeof(T)))
			{
				var typeAssemblyQualifiedName = item.AttributeToString("assemblyQualifiedName");
				if (typeAssemblyQualifiedName == null)
				{
					// Missing attribute. Cannot construct instance to deserialize.
					// If this attribute does not exist the type may not match type T.
					throw new XmlToCollectionException("missing assemblyQualifiedName attribute");
				}

				// The type named in the xml must resolve and be assignable to T before it is constructed.
				var instanceType = TypeHelper.GetType(typeAssemblyQualifiedName);
				if (instanceType == null || !typeof(T).IsAssignableFrom(instanceType))
				{
					throw new XmlToCollectionException(
						string.Format(
							"assemblyQualifiedName '{0}' does not name a type assignable to '{1}'",
							typeAssemblyQualifiedName, typeof(T).FullName));
				}

				// Construct instance type for deserializer
				object instance = TypeHelper.CreateInstance(typeAssemblyQualifiedName);
				return (T)((IXSerializable)instance).FillFromXml(item);
			}
			// Not all arrays implement an interface, treated as special case to MethodReflection.
			else if (typeof(Array).IsAssignableFrom(typeof(T)))
			{
				return (T)(object)XmlHelper.ArrayFromXml(item, typeof(T));
			}
			else if (typeof(IDictionary).IsAssignableFrom(typeof(T)))
			{
				// Component types.
				var k = typeof(T).GetGenericArguments()[0];
				var v = typeof(T).GetGenericArguments()[1];

				var constructedMethod = dictionaryMethod.MakeGenericMethod(k, v);

				// Get instance to deserialize. This is easy since we expect the T instance
				// to be IDictionary, regardless of actual instance given by xml attribute,
				// since we are required to perform a new on this type.
				var instance = Activator.CreateInstance<T>();
				constructedMethod.Invoke(null, new object[] { instance, item });
				return instance;
			}
			// Treated as special case to MethodReflection.
			else if (typeof(IEnumerable).IsAssignableFrom(typeof(T)) &&
				typeof(ICollection).IsAssignableFrom(typeof(T)))
			{
				// Component type.
				var i = typeof(T).GetGenericArguments()[0];

				var constructedMethod = collectionMethod.MakeGenericMethod(i);

				// Get instance to deserialize. This is easy since we expect the T instance
				// to be ICollection, regardless of actual instance given by xml attribute,
				// since we are required to perform a new on this type.
				var instance = Activator.CreateInstance<T>();
				constructedMethod.Invoke(null, new object[] { instance, item });
				return instance;
			}
			else
			{
				var kvp = item.Parse(typeof(T));
				/*
				 * Cast back to provide Compiler error checks but note that we
				 * should never get an invalid cast.
				 */

				return (T)kvp.Value;
			}
		}
	}
}
