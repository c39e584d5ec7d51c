/*
 * Builds lookup dictionaries from a sequence, keyed by each item's Id or by a key that the
 * caller's function computes.
 */
using Ion.Sdk.Ddr;

using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public static class DdrExtensions
    {
        public static Dictionary<int, T> GetIndex<T>(this IEnumerable<T> items) where T : IIdentifiableObject
        {
            Dictionary<int, T> dict = new Dictionary<int, T>();
            foreach (var item in items)
            {
                // Assigning through the indexer lets a later item with a duplicate Id replace the
                // earlier one instead of throwing.
                dict[item.Id] = item;
            }
            return dict;
        }
        public static Dictionary<TKey, TValue> GetIndex<TKey,TValue>(this IEnumerable<TValue> itemsList, Func<TValue,TKey> resolveKey)
        {
            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
            foreach (var item in itemsList)
            {
                TKey key = resolveKey(item);
                // Duplicate keys also keep the last item, and a null key makes the dictionary
                // throw ArgumentNullException.
                dict[key] = item;
            }
            return dict;
        }
    }
}
