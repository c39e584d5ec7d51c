namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    /// <summary>
    /// Interface for measurement result.
    /// </summary>
    public interface IMeasurementResultInfo : IValueInfo, IIdentifiableObject, IParameterValueInfoList, ITranslatable
    {
        /// <summary>
        /// Gets a value indicating whether or not unit and prefix should be displayed.
        /// </summary>
        bool DisplayUnitAndPrefix { get; }

        /// <summary>
        /// Gets a list of instrument support infos.
        /// </summary>
        IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList { get; }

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
    }
}
