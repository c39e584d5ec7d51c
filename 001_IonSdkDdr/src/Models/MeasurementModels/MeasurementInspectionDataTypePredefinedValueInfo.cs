/*
 * One predefined value of an inspection data type, pairing the inherited Id and Name with an
 * integer EnumValue.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    [DebuggerDisplay("MeasurementInspectionDataTypePredefinedValueInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
    public class MeasurementInspectionDataTypePredefinedValueInfo : Model, ILargeModelToDict
	{
		public int EnumValue { get; set; }
	}
}
