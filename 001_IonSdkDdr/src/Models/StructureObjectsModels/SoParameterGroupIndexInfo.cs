/*
 * Links a structure object, a parameter and a group with an index; it derives from BaseModel
 * rather than Model.
 */
using Ion.Sdk.Ddr.Models.Base;

namespace Ion.Sdk.Ddr.Models.StructureObjectsModels
{
	public class SoParameterGroupIndexInfo : BaseModel
	{
		public int StructureObjectId { get; set; }

		public int ParameterId { get; set; }

		public int GroupGuId { get; set; }

		public int Idx { get; set; }
	}
}
