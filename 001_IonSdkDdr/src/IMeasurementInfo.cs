namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;

    /// <summary>
    /// Represents the interface for <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInfo" />.
    /// </summary>
    public interface IMeasurementInfo : IIdentifiableObject, ITranslatable, IObsoleteObject
    {
        /// <summary>
        /// Gets the list of formula infos belong to this measurement.
        /// </summary>
        IEnumerable<IFormulaInfo> FormulaInfoList { get; }

        /// <summary>
        /// Gets the list of graph infos belong to this measurement.
        /// </summary>
        IEnumerable<MeasurementGraphInfo> GraphInfoList { get; }

        /// <summary>
        /// Gets the list of instrument support infos belong to this measurement.
        /// </summary>
        IEnumerable<Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentSupportInfo> InstrumentSupportInfoList { get; }

        /// <summary>
        /// Gets a name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a list of all the parameter info held within this measurement.
        /// </summary>
        IEnumerable<IParameterInfo> ParameterInfoList { get; }

        [System.Obsolete("Use SimpleRegionInfoList")]
        /// <summary>
        /// Gets a list of <see cref="RegionInfo" /> objects which are basically identifiers of a certain area within which this measurement is available.
        /// </summary>
        IEnumerable<RegionInfo> RegionInfoList { get; }

        /// <summary>
        /// Region list to use in place of the obsolete RegionInfoList; each entry can carry a child
        /// mask.
        /// </summary>
        List<SimpleRegionInfo> SimpleRegionInfoList { get; }

        /// <summary>
        /// Gets a list of all the result info held within this measurement.
        /// </summary>
        IEnumerable<IMeasurementResultInfo> ResultInfoList { get; }

        /// <summary>
        /// Gets a list of all the limit info held within this measurement.
        /// </summary>
        IEnumerable<IMeasurementResultLimitWithComparerInfo> ResultLimitWithComparerInfoList { get; }

        /// <summary>
        /// Gets a list of all the sub parameter info held within this measurement.
        /// </summary>
        IEnumerable<IParameterInfo> SubParameterInfoList { get; }

        /// <summary>
        /// Gets a list of all the sub result info held within this measurement.
        /// </summary>
        IEnumerable<IMeasurementResultInfo> SubResultInfoList { get; }

        /// <summary>
        /// Gets a list of all the sub limit info held within this measurement.
        /// </summary>
        IEnumerable<IMeasurementResultLimitWithComparerInfo> SubResultLimitWithComparerInfoList { get; }
    }
}
