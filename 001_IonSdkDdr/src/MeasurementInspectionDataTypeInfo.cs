/*
 * Wraps an inspection data type model and resolves the predefined values it lists by id.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementInspectionDataTypeInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementInspectionDataTypeInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementInspectionDataTypeInfo : BaseWrapper<Models.MeasurementModels.MeasurementInspectionDataTypeInfo>, IMeasurementInspectionDataTypeInfo
    {
        /// <summary>
        /// Fetches the value models for PredefinedValueInfoIds through DataProvider.Default and
        /// wraps each one. The lookup is repeated on every read.
        /// </summary>
        public IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo> PredefinedValueInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementInspectionDataTypePredefinedValueInfo, Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>(BaseModel.PredefinedValueInfoIds));
    }
}
