namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    using Ion.Sdk.Ddr.Models.PropertiesModels;

    /// <summary>
    /// Interface for parameter information.
    /// </summary>
    public interface IParameterInfo : IValueInfo, IIdentifiableObject, IParameterValueInfoList, ITranslatable, IObsoleteObject
    {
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
        /// Gets properties which apply to the PC.
        /// </summary>
        PcProperties PcProperties { get; }

        /// <summary>
        /// Gets properties which apply to the Instrument.
        /// </summary>
        InstrumentProperties InstrumentProperties { get; }

        /// <summary>
        /// Gets view properties.
        /// </summary>
        IParameterProperties ParameterProperties { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter is global.
        /// </summary>
        bool IsGlobal { get; }

        /// <summary>
        /// Gets a foreign key to the parameter values if the parameter uses a pointer.
        /// </summary>
        int? ParameterInfoPointerId { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter is locked.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Gets a list of instrument support infos.
        /// </summary>
        IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList { get; }

        /// <summary>
        /// Gets the list of formula infos belong to this measurement.
        /// </summary>
        IEnumerable<IFormulaInfo> FormulaInfoList { get; }
    }
}
