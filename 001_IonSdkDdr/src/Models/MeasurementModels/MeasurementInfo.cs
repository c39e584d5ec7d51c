/*
 * Holds one measurement record. Related results, parameters, graphs and formulas are kept as id
 * lists that the wrapper resolves through DataProvider. Regions, limits with comparers and
 * instrument support are stored inline. Every list starts empty, so a record without those entries
 * yields empty lists rather than null unless a setter assigns null.
 */
namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    /// <summary>
    /// Measurement; refers to its parameters, results, graphs and formulas by id.
    /// </summary>
    [DebuggerDisplay("MeasurementInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementInfo : Model, ILargeModelToDict
    {
        /// <summary>
        /// The Sub lists are separate id sets, and the wrapper reads them through its Sub
        /// properties.
        /// </summary>
        public List<int> ResultInfoIds { get; set; } = new List<int>();
        public List<int> SubResultInfoIds { get; set; } = new List<int>();
        public List<int> ParameterInfoIds { get; set; } = new List<int>();
        public List<int> GraphInfoIds { get; set; } = new List<int>();
        public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
        public bool IsObsolete { get; set; }
        public List<int> FormulaInfoIds { get; set; } = new List<int>();
        public List<int> SubParameterInfoIds { get; set; } = new List<int>();
        /// <summary>
        /// Stored as objects, not ids, so the wrapper converts them without a lookup.
        /// </summary>
        public List<MeasurementResultLimitWithComparerInfo> ResultLimitWithComparerInfoList { get; set; } = new List<MeasurementResultLimitWithComparerInfo>();
        public List<MeasurementResultLimitWithComparerInfo> SubResultLimitWithComparerInfoList { get; set; } = new List<MeasurementResultLimitWithComparerInfo>();
        public List<int> AreaGroupsIds { get; set; } = new List<int>();
        public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } = new List<InstrumentSupportInfo>();
    }
}
