using System;

namespace MidBoss.Attributes
{
    /// <summary>
    /// Names an ability for saves and tables, and gives the prefix or suffix it lends to an item's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AbilityAttribute : Attribute
    {
        /// <summary>
        /// The internal name of the ability; the class name when not set.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The word put before an item's name when the item grants this ability.
        /// </summary>
        public string ItemPrefix { get; set; }

        /// <summary>
        /// The words put after an item's name when the item grants this ability.
        /// </summary>
        public string ItemSuffix { get; set; }
    }
}
