/*
 * Value type for profile parameters; it adds no members to BaseParameterValueInfo and only sets
 * its debugger display.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.ProfileModels
{
	[DebuggerDisplay("ProfileParameterValueInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class ProfileParameterValueInfo : BaseParameterValueInfo
	{
	}
}
