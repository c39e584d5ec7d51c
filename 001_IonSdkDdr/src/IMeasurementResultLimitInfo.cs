namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    /// <summary>
    /// Interface for the <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitInfo"/>.
    /// </summary>
    public interface IMeasurementResultLimitInfo : IValueInfo, IIdentifiableObject, IParameterValueInfoList, ITranslatable
    {
        /// <summary>
        /// Gets a value indicating whether the limit allows custom drop down values.
        /// </summary>
        bool AllowCustomDropDownValues { get; }

        /// <summary>
        /// Gets a value indicating whether the limit allows custom values.
        /// </summary>
        bool AllowCustumValues { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is editable in measurements.
        /// </summary>
        bool EditableInMeasurements { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is editable in settings.
        /// </summary>
        bool EditableInSettings { get; }

        /// <summary>
        /// Gets a list of instrument support infos.
        /// </summary>
        IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is global.
        /// </summary>
        bool IsGlobal { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is locked.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is obsolete.
        /// </summary>
        bool IsObsolete { get; }

        /// <summary>
        /// Gets a name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Region list to use in place of the obsolete RegionInfoList.
        /// </summary>
        List<SimpleRegionInfo> SimpleRegionInfoList { get; }

        [System.Obsolete("Use SimpleRegionInfoList")]
        /// <summary>
        /// Gets a list of region infos.
        /// </summary>
        IEnumerable<RegionInfo> RegionInfoList { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is visible in measurement.
        /// </summary>
        bool VisibleInMeasurements { get; }

        /// <summary>
        /// Gets a value indicating whether the limit is visible in settings.
        /// </summary>
        bool VisibleInSettings { get; }
    }
}
