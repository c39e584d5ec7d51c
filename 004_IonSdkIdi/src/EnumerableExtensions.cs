using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The items for which an asynchronous predicate holds, in their order.
        /// </summary>
        public static async Task<IEnumerable<T>> WhereAsync<T>(this IEnumerable<T> items, Func<T, Task<bool>> predicate)
        {
            var list = items.ToList();
            var keep = await Task.WhenAll(list.Select(predicate));
            return list.Where((a, i) => keep[i]).ToList();
        }

        /// <summary>
        /// The first item for which an asynchronous predicate holds, or the default.
        /// </summary>
        public static async Task<T> FirstOrDefaultAsync<T>(this IEnumerable<T> items, Func<T, Task<bool>> predicate)
        {
            foreach (var item in items)
            {
                if (await predicate(item))
                    return item;
            }
            return default;
        }
    }
}
