/*
 * Names an inspection data type and lists its predefined values by integer id; Id and Name are
 * inherited from Model.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    [DebuggerDisplay("MeasurementInspectionDataTypeInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
    public class MeasurementInspectionDataTypeInfo : Model, ILargeModelToDict
	{
		public List<int> PredefinedValueInfoIds { get; set; } = new List<int>();
	}
}
