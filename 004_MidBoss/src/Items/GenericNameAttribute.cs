/*
 * Marker attribute with no members, allowed at most once per class and not inherited by
 * subclasses.
 */
using System;

namespace MidBoss.Items {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class GenericNameAttribute : Attribute {
    }
}
