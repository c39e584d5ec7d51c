/*
 * Writes an object's metadata back into a shared list, changing the list in place and returning it
 * for chaining. Entries whose key the object lists in Keys are removed first, then the object's
 * current entries are appended. Stale entries for those keys therefore do not stay beside the new
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    internal static class MetaDatumExtensions
    {
        /// <summary>
        /// Replaces the object's entries (its keys) in the metadata with the ones it holds now.
        /// </summary>
        public static List<MetaDatum> Save<T>(this List<MetaDatum> metadataList, T item)
            where T : IMetadatumObject, IObjectInitializer<IEnumerable<MetaDatum>>
        {
            // Null entries fail the key test and stay in the list.
            metadataList.RemoveAll(a => a != null && item.Keys.Contains(a.Key));
            metadataList.AddRange(((IObjectInitializer<IEnumerable<MetaDatum>>)item).ToObject());
            return metadataList;
        }

        public static async Task<List<MetaDatum>> SaveAsync<T>(this List<MetaDatum> metadataList, T item)
            where T : IMetadatumObject, IObjectInitializer<IEnumerable<MetaDatum>>
        {
            metadataList.RemoveAll(a => a != null && item.Keys.Contains(a.Key));
            metadataList.AddRange(await ((IObjectInitializer<IEnumerable<MetaDatum>>)item).ToObjectAsync());
            return metadataList;
        }
    }
}
