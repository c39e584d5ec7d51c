/*
 * Extension helpers that append one item to an array by building a new, longer copy, leaving the
 * source array unchanged.
 */
using System;
using System.Linq;

namespace Ion.Sdk.Framework
{
    internal static class ArrayExtensions
    {
        public static T[] Add<T>(this T[] source, T item)
        {
            // A null source counts as empty, so appending to null gives a one-element array.
            if (source == null)
                source = new T[] { };

            T[] result = new T[source.Length + 1];
            Array.Copy(source, result, source.Length);
            result[source.Length] = item;

            return result;
        }

        public static T[] AddSingle<T>(this T[] source, T item)
        {
            // Appends only if no existing element has the item's exact runtime type; adding a
            // string to ["a"] returns the source unchanged.
            if (source.All(c => c.GetType() != item.GetType()))
                return source.Add(item);

            return source;
        }
    }
}
