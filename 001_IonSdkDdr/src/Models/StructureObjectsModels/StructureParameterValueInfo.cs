/*
 * Value type for structure parameters, also used by ProfileParameterInfo.ValueInfoList; it adds no
 * members.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.StructureObjectsModels
{
	[DebuggerDisplay("StructureParameterValueInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class StructureParameterValueInfo : BaseParameterValueInfo
	{
	}
}
