/*
 * Value entry of a result limit whose members all come from BaseParameterValueInfo.
 */
namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("MeasurementResultLimitValueInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementResultLimitValueInfo : BaseParameterValueInfo
    {
    }
}
