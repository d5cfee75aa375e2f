using System;
using System.ComponentModel;
using System.Reflection;

namespace Galsavel.Framework.Reflection {
	public static class ObjectExtensions {
		/// <summary>
		/// Exception safe method of setting property value
		/// </summary>
		/// <returns><c>true</c>, if the property exists, is settable, and is assignable from the value type, <c>false</c> otherwise.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="value">Value.</param>
		/// <param name="caseSensitive">If set to <c>true</c>, then the IgnoreCase binding flag is not passed on to the reflection engine.</param>
		public static bool SetProperty(this object obj, string propertyName, object value, bool caseSensitive = false) {
			// Setup binding
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			if(!caseSensitive) {
				flags |= BindingFlags.IgnoreCase;
			}
			
			// Get the property type
			PropertyInfo prop = obj.GetType().GetProperty(propertyName, flags);
			
			// Check that the property exists
			if(prop == null)
				return false;
			
			// Check that it's settable
			if(!prop.CanWrite)
				return false;
			
			// Check that they're assignable
			if(value != null && !prop.PropertyType.IsAssignableFrom(value.GetType())) {
				return false;
			}
			
			try {
				prop.SetValue(obj, value, null);
				return true;
			} catch {
				
			}
			return false;
		}

		/// <summary>
		/// Sets the property to a value, relying on TypeConverters to bridge the gap.
		/// This is an exception safe method
		/// </summary>
		/// <returns><c>true</c>, if property was set from a string, false otherwise.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="valueStr">Value string.</param>
		/// <param name="caseSensitive">If set to <c>true</c>, then the IgnoreCase binding flag is not passed on to the reflection engine.</param>
		public static bool SetPropertyFromString(this object obj, string propertyName, string valueStr, bool caseSensitive = false) {
			// Setup binding
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			if(!caseSensitive) {
				flags |= BindingFlags.IgnoreCase;
			}
			
			// Get the property type
			PropertyInfo prop = obj.GetType().GetProperty(propertyName, flags);
			
			// Check that the property exists
			if(prop == null)
				return false;
			
			// Check that it's settable
			if(!prop.CanWrite)
				return false;
			
			// Try to convert and assign
			TypeConverter convert = TypeDescriptor.GetConverter(prop.PropertyType);
			// TypeConverter deals with IConvertibles
			if(convert != null && convert.CanConvertFrom(typeof(string))) {
				try {
					object value = convert.ConvertFromInvariantString(valueStr);
					if(prop.PropertyType.IsAssignableFrom(value.GetType())) {
						prop.SetValue(obj, value, null);
						return true;
					}
				} catch {}
			}
			
			return false;
		}
	}
}
