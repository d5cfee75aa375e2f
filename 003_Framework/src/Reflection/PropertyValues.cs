/*
 * Enumerates one object's properties as name and value strings by passing it to its
 * ClassProperties.
 */
using System.Collections;
using System.Collections.Generic;

namespace Galsavel.Framework.Reflection
{
    /// <summary>
    /// The public properties of one object, read through its <see cref="ClassProperties"/> as name and value.
    /// </summary>
    public class PropertyValues : IEnumerable<KeyValuePair<string, string>>
    {
        private object target;
        private ClassProperties properties;

        public PropertyValues(object target, ClassProperties properties)
        {
            this.target = target;
            this.properties = properties;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Each enumeration starts a new call to IterateProperties with the stored target.
            return properties.IterateProperties(target).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public string FullName
        {
            // The name comes from the type held by the ClassProperties, not from the target's own
            // type.
            get { return properties.Type.FullName; }
        }
    }
}
