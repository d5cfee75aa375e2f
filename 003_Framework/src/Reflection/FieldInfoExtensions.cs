/*
 * Returns the first attribute declared on the field itself, not inherited, whose type is
 * attributeType or derives from it; null otherwise.
 */
using System;
using System.Reflection;

namespace Galsavel.Framework.Reflection
{
	public static class FieldInfoExtensions {
		public static Attribute GetCustomAttribute(this FieldInfo field, Type attributeType) {
			object[] attributes = field.GetCustomAttributes(false);
			
			foreach(Attribute attr in attributes) {
				if(attributeType.IsAssignableFrom(attr.GetType())) {
					return attr;
				}
			}
			
			return null;
		}
	}
}
