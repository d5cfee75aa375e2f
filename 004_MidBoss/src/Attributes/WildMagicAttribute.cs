using System;

namespace MidBoss.Attributes
{
    /// <summary>
    /// Indicates that an entity can be affected by Wild Magic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class WildMagicAttribute : Attribute
    {
        public readonly bool Enabled;

        /// <summary>
        /// Inherited is false, so each subclass needs its own attribute to opt in.
        /// </summary>
        public WildMagicAttribute(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
