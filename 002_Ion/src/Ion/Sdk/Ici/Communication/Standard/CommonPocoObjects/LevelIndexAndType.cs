/*
 * Pairs a level number and an index within that level with a structure object type id.
 */
namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
	internal class LevelIndexAndType
	{
		public int Level { get; set; }

		public int LevelIndex { get; set; }

		public int StructureObjectTypeId { get; set; }
	}
}
