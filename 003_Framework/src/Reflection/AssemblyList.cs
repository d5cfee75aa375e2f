/*
 * Builds a fixed three-element array: the entry assembly, the assembly that holds this code, and
 * the one that defines Vector2.
 */
using System.Reflection;

namespace Galsavel.Framework.Reflection
{
    public static class AssemblyList
    {
        public static Assembly[] GetRealAssemblyList()
        {
            // Entries may repeat, and GetEntryAssembly returns null when there is no managed entry
            // point.
            return new Assembly[]
            {
                Assembly.GetEntryAssembly(),
                Assembly.GetExecutingAssembly(),
                Assembly.GetAssembly(typeof(Microsoft.Xna.Framework.Vector2))
                                                     };
        }
    }
}
