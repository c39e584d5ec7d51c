/*
 * Measurement value type that adds nothing to BaseParameterValueInfo except its own type and
 * debugger display.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    [DebuggerDisplay("MeasurementParameterValueInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
    public class MeasurementParameterValueInfo : BaseParameterValueInfo
	{
	}
}
