using Ion.Sdk.Ddr;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Finds model members and catalogue entries by id or by name.
    /// </summary>
    public static class IdiExtensions
    {
        /// <summary>
        /// The first item whose id (the base id of a model member) is the given one, or null.
        /// </summary>
        public static T Get<T>(this IEnumerable<T> items, int id) where T : IIdentifiableObject =>
            items.FirstOrDefault(a => a != null && a.Id == id);

        /// <summary>
        /// The first item whose name (the name of its info for a model member) is the given one, or null.
        /// </summary>
        public static T Get<T>(this IEnumerable<T> items, string name) =>
            items.FirstOrDefault(a => a != null && GetName(a) == name);

        private static string GetName(object item)
        {
            if (item is IInfoObject infoObject)
                item = infoObject.GetInfo();
            if (item == null)
                return null;
            var property = item.GetType().GetProperty("Name", BindingFlags.Public | BindingFlags.Instance)
                ?? item.GetType().GetInterfaces().Select(a => a.GetProperty("Name")).FirstOrDefault(a => a != null);
            return property?.GetValue(item) as string;
        }
    }
}
