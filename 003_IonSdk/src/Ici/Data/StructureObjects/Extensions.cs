/*
 * Flattens a tree of structure objects into a depth-first, pre-order list.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.StructureObjects
{
	internal static class Extensions
	{
		#region Public methods

		public static IEnumerable<IciStructureObject> MakeAFlatList (this List<IciStructureObject> originalList)
		{
			var flatList = new List<IciStructureObject> ();

			foreach (var structureObject in originalList) {
				flatList.Add (structureObject);

				if (structureObject.Children.Count > 0) {
					// Each parent precedes its descendants. For example, A with child B, which has
					// child C, followed by D, yields A, B, C, D.
					flatList.AddRange (MakeAFlatList (structureObject.Children));
				}
			}

			return flatList;
		}
		#endregion // Public methods
	}
}
