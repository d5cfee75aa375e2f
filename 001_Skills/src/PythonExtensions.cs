using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MidBossClassic
{
    /// <summary>
    /// The few Python built-ins that the game's code is written against.
    /// </summary>
    public static class PythonExtensions
    {
        /// <summary>
        /// Remove and return the item at index (the last one by default), as list.pop.
        /// </summary>
        public static T Pop<T>(this List<T> list, int index = -1)
        {
            if (index < 0)
                index += list.Count;
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        public static string ToStringInvariant(this object value)
        {
            if (value == null)
                return "None";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool IsInstance(this object value, Type[] types)
        {
            return types.Any(t => t.IsInstanceOfType(value));
        }

        /// <summary>
        /// The public instance fields of an object and their values, as __dict__.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> __Dict__(this object obj)
        {
            return obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => new KeyValuePair<string, object>(f.Name, f.GetValue(obj)));
        }

        /// <summary>
        /// Set a public instance field by name, as setattr; names that are no field are ignored.
        /// </summary>
        public static void __DictSet__(this object obj, string name, object value)
        {
            FieldInfo field = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
                return;
            if (value != null && !field.FieldType.IsInstanceOfType(value) && value is IConvertible)
            {
                Type type = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
                value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            field.SetValue(obj, value);
        }
    }

    /// <summary>
    /// The game's random numbers, as Python's random module.
    /// </summary>
    public static class Rng
    {
        public static Random Generator = new Random();

        /// <summary>
        /// A number in [0, 1).
        /// </summary>
        public static double Random()
        {
            return Generator.NextDouble();
        }

        /// <summary>
        /// An integer from min to max, both included.
        /// </summary>
        public static int RandInt(int min, int max)
        {
            return Generator.Next(min, max + 1);
        }
    }

    public static class MidBossMath
    {
        public static bool Success(double chance)
        {
            return Rng.Random() < chance;
        }

        public static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
