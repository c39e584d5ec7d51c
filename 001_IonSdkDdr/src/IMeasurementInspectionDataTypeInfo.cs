namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypeInfo">MeasurementInspectionDataTypeInfo</see>.
    /// </summary>
    public interface IMeasurementInspectionDataTypeInfo : IIdentifiableObject
    {
        /// <summary>
        /// Gets the name of the data type.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the list of <see cref="IMeasurementInspectionDataTypePredefinedValueInfo">predefined values</see>.
        /// </summary>
        IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo> PredefinedValueInfoList { get; }
    }
}
