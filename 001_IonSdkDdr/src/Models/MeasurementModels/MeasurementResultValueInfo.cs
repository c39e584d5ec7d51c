/*
 * Value entry of a measurement result whose members all come from BaseParameterValueInfo.
 */
namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("MeasurementResultValueInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementResultValueInfo : BaseParameterValueInfo
    {
    }
}
