/*
 * Extension helpers that build a key lookup from a sequence and read a value by id from a
 * generic-value list.
 */
using Ion.Sdk.Ici.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Framework
{
	internal static partial class Extensions
	{
		public static Dictionary<TKey, TItem> CreateIndex<TKey, TItem>(this IEnumerable<TItem> list, Func<TItem, TKey> getKeyFunc)
		{
			var index = new Dictionary<TKey, TItem>();

			foreach (var item in list) {
				// The indexer assigns rather than adds, so a repeated key keeps the last item
				// instead of throwing.
				index[getKeyFunc(item)] = item;
			}

			return index;
		}

		public static string GetParameterValue(this List<IciBaseParameterWithGenericValue.GenericValue> gwvl, int id, string defaultValue = "")
		{
			// Falls back to defaultValue when no id matches or the matched Value is null.
			return gwvl.FirstOrDefault(o => o.Id == id)?.Value ?? defaultValue;
		}
	}
}
