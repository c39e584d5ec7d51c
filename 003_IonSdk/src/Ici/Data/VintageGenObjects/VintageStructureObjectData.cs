/*
 * Plain data holder for a single integer index, with no logic.
 */
namespace Ion.Sdk.Ici.Data.VintageGenObjects
{
	internal class VintageStructureObjectData
	{
		#region Properties

		public int LevelPossitionIndex { get; set; }
		#endregion // Properties
	}
}
