/*
 * Pairs a structure object id with a region list that starts empty; the debugger display shows
 * only the id.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.StructureObjectsModels
{
	[DebuggerDisplay("StructureObjectParentInfo: StructureObjectId = {StructureObjectId}")]
	public class StructureObjectParentInfo
	{
		public int StructureObjectId { get; set; }
		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
	}
}
