using System;

namespace MidBoss
{

#region SpawnAliasAttribute

    /// <summary>
    /// Applies alias spawners to any spawnable
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public class SpawnAliasAttribute : Attribute
    {
        
        /// <summary>
        ///     The alias that this Spawnable can be spawned using
        /// </summary>
        public readonly string Name;

        /// <summary>
        ///     Creates this attribute with the given name
        /// </summary>
        public SpawnAliasAttribute(string name)
        {
            // Several aliases may be applied to one class, and subclasses do not inherit them.
            Name = name;
        }
    }

#endregion
}
