/*
 * Value type for optional parameters that adds only its own type and debugger display to
 * BaseParameterValueInfo.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.OptionalParameterModels
{
	[DebuggerDisplay("OptionalParameterValueInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class OptionalParameterValueInfo : BaseParameterValueInfo
	{
	}
}
