/*
 * Builds lookup dictionaries from sequences, keyed either by each item's Id or by a key that a
 * caller-supplied function derives from each item.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Framework
{
    /// <summary>
    /// These are internal 
    /// </summary>
    internal static partial class Extensions
    {
        public static Dictionary<int, T> GetIndex<T>(this IEnumerable<T> items) where T : IIdentifiableObject
        {
            Dictionary<int, T> index = new Dictionary<int, T>();
            foreach(var i in items)
            {
                // The indexer overwrites instead of throwing, so a duplicate Id keeps the later
                // item; Ids 1, 2, 1 leave two entries.
                index[i.Id] = i;
            }
            return index;
        }

        public static Dictionary<TKey, TValue> GetIndex<TKey, TValue>(this IEnumerable<TValue> itemsList, Func<TValue, TKey> resolveKey)
        {
            Dictionary<TKey, TValue> index = new Dictionary<TKey, TValue>();
            foreach (var i in itemsList)
            {
                TKey key = resolveKey(i);
                index[key] = i;
            }
            return index;
        }  
    }
}
