/*
 * Reflects the public instance properties declared directly on one type and reports them as
 * name/value string pairs for instances of it, caching text for reference-typed values and for
 * reads that fail.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Galsavel.Framework.Reflection {
	public class ClassProperties {
		#region Variables
		private Type type;
		private PropertyInfo[] properties;
		private Dictionary<string, string> cachedValues;
		#endregion

		public ClassProperties(Type type) {
			this.type = type;

			this.cachedValues = new Dictionary<string, string>();
			Reflect();
		}

		#region Reflection
		protected void Reflect() {
			// DeclaredOnly leaves out inherited properties.
			this.properties = this.type.GetProperties(BindingFlags.DeclaredOnly |
			                                          BindingFlags.Instance |
			                                          BindingFlags.Public);
		}

		public PropertyValues GetValues(object target) {
			// Returns null rather than throwing when the target's runtime type is not the
			// reflected type or derived from it.
			if(!this.type.IsAssignableFrom(target.GetType()))
				return null;
			PropertyValues ret = new PropertyValues(target, this);
			return ret;
		}

		internal IEnumerable<KeyValuePair<string, string>> IterateProperties(object target) {
			foreach(PropertyInfo entry in this.properties) {
				if(!entry.CanRead)
					continue;
				KeyValuePair<string, string> pair = new KeyValuePair<string, string>("", "");
				// The cache is keyed by property name only, so once a reference value or failure
				// is cached, every later target reports that same text, while value-type results
				// are read again each time.
				if(!this.cachedValues.ContainsKey(entry.Name)) {
					// Get Value and print
					try {
						object obj = entry.GetValue(target, null);
						// A null property value throws here and lands in the catch, which reports
						// and caches the declared type name.
						Type propType = obj.GetType();
						string val;
						if(propType.IsValueType) {
							val = obj.ToStringInvariant();
						} else {
							val = "(" + propType.GetFriendlyName() + ")";
							this.cachedValues[entry.Name] = val;
						}
						pair = new KeyValuePair<string, string>(
							entry.Name,
							val
							);
						}
					catch {
						pair = new KeyValuePair<string, string>(
							entry.Name,
							entry.PropertyType.Name
							);
						this.cachedValues[pair.Key] = pair.Value;
					}
				} else {
					pair = new KeyValuePair<string, string>(
						entry.Name,
						this.cachedValues[entry.Name]
						);
				}
				yield return pair;
			}
		}
		#endregion

		#region Object overrides
		public override string ToString() {
			return base.ToString() + " (" + this.type.Name + ")";
		}
		#endregion

		#region Properties
		public Type Type {
			get {
				return this.type;
			}
		}

		public string Name {
			get {
				return this.type.Name;
			}
		}
		#endregion
	}
}
