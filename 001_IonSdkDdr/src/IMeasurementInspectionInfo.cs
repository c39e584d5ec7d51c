namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    /// <summary>
    /// Interface for <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionInfo" />.
    /// </summary>
    public interface IMeasurementInspectionInfo : IIdentifiableObject, ITranslatable
    {
        /// <summary>
        /// Gets the data type of an inspection.
        /// </summary>
        IMeasurementInspectionDataTypeInfo DataTypeInfo { get; }

        /// <summary>
        /// Gets the list of <see cref="Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentSupportInfo" /> objects.
        /// </summary>
        IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList { get; }

        /// <summary>
        /// Gets a value indicating whether the object is obsolete.
        /// </summary>
        bool IsObsolete { get; }

        /// <summary>
        /// Gets a value indicating whether the inspection must be proceeded.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the name of an inspection.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the parent inspection information ID.
        /// </summary>
        int? ParentInspectionInfoId { get; }

        /// <summary>
        /// Region list to use in place of the obsolete RegionInfoList.
        /// </summary>
        List<SimpleRegionInfo> SimpleRegionInfoList { get; }

        [System.Obsolete("Use SimpleRegionInfoList")]
        /// <summary>
        /// Gets a list of <see cref="RegionInfo" /> objects which are basically identifiers of a certain area within which this measurement inspection is active.
        /// </summary>
        IEnumerable<RegionInfo> RegionInfoList { get; }

        /// <summary>
        /// Gets the <see cref="MeasurementInspectionType">type</see> of an inspections.
        /// </summary>
        MeasurementInspectionType Type { get; }
    }
}
