using System;
using System.Collections.Generic;
using System.Runtime.Remoting;


namespace Galsavel.Framework
{
	public static class TypeHelper
	{
		static Dictionary<string, Type> cachedTypes;

		static TypeHelper()
		{
			if (cachedTypes == null)
			{
				cachedTypes = new Dictionary<string, Type>();
			}
		}

		// Implements a two stage late-binding. We find the need for this because
		// the .Net Reflection library fails to support late-binding generic classes
		// without providing the Generic type itself.
		public static object CreateInstance(string assemblyQualifiedName, params object[] args)
		{
			Type type = GetType(assemblyQualifiedName);
			return Activator.CreateInstance(type, args);
		}

		public static T CreateInstance<T>(string assemblyQualifiedName, params object[] args)
		{
			return (T)CreateInstance(assemblyQualifiedName, args);
		}

		public static Type GetType(string assemblyQualifiedName)
		{
			if (cachedTypes.ContainsKey(assemblyQualifiedName))
				return cachedTypes[assemblyQualifiedName];

			string[] assemblyPath = assemblyQualifiedName.Split(new char[] { ':' });
			string assemblyName = assemblyPath[0];
			string type = assemblyPath[1];

			ObjectHandle handle = Activator.CreateInstance(assemblyName, type);
			Type type2 = handle.Unwrap().GetType();

			cachedTypes[assemblyQualifiedName] = type2;

			return type2;
		}

		/// <summary>
		/// The name <see cref="GetType(string)"/> finds a type by: the assembly name and the full type name.
		/// </summary>
		public static string GetAssemblyQualifiedName(this Type type)
		{
			return type.Assembly.GetName().Name + ":" + type.FullName;
		}

		/// <summary>
		/// The name of a type as it is written in C#, with its generic arguments: "List<Int32>".
		/// </summary>
		public static string GetFriendlyName(this Type type)
		{
			if (!type.IsGenericType)
				return type.Name;
			string name = type.Name.Substring(0, type.Name.IndexOf('`'));
			return name + "<" + string.Join(", ", Array.ConvertAll(type.GetGenericArguments(), GetFriendlyName)) + ">";
		}
	}
}
