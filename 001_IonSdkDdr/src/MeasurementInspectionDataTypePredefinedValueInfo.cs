using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementInspectionDataTypePredefinedValueInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementInspectionDataTypePredefinedValueInfo : BaseWrapper<Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>, IMeasurementInspectionDataTypePredefinedValueInfo
    {
        public int EnumValue => BaseModel.EnumValue;

        /// <summary>
        /// No translation table is kept for predefined values, so every language gets the Name.
        /// </summary>
        public string GetText(LanguageInfo languageInfo) => BaseModel.Name;
    }
}
