/*
 * Mutable parameter definition that refers to its data type, unit and unit prefix by int id. It
 * adds a key string, a caption, global and locked flags, property groups and regions.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Models.Base
{
    using Ion.Sdk.Ddr.Interfaces;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.PropertiesModels;
    public interface IParameterInfo : IModel, Ion.Sdk.Ddr.Interfaces.IInstrumentSupportInfoList
    {

        int ValueDataTypeId { get; set; }
        int UnitId { get; set; }
        int UnitPrefixId { get; set; }
        /// <summary>
        /// Nullable, unlike the three plain int ids above.
        /// </summary>
        int? ParameterInfoPointerId { get; set; }
        string KeyStringName { get; set; }
        string Caption { get; set; }
        bool IsGlobal { get; set; }
        bool IsLocked { get; set; }

        List<SimpleRegionInfo> RegionInfoList { get; set; }

        PcProperties PcProperties { get; set; }

        InstrumentProperties InstrumentProperties { get; set; }

        ParameterProperties ParameterProperties { get; set; }

        /// <summary>
        /// Related value and formula entries are held as lists of ids, not as objects.
        /// </summary>
        List<int> ValueInfoIds { get; set; }
        List<int> FormulaInfoIds { get; set; }
    }
}
