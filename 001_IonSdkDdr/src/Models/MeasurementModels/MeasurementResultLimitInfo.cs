/*
 * Measurement result limit that refers to its value type, unit and prefix by integer Ids. Boolean
 * flags cover custom values, visibility and editing in settings and in measurements, locking and
 * global scope. ValueInfoIds and the region and instrument support lists start empty, while
 * PcProperties and InstrumentProperties have no initializer and stay null until set.
 */
namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Interfaces;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    using Ion.Sdk.Ddr.Models.PropertiesModels;

    [DebuggerDisplay("MeasurementResultLimitInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementResultLimitInfo : Model, IExportModel, ILargeModelToDict, IInstrumentSupportInfoList, IObjectWithCaption
    {
        public int ParameterValueTypeId { get; set; }

        public int UnitId { get; set; }

        public int UnitPrefixId { get; set; }

        public bool AllowCustumValues { get; set; }

        public bool AllowCustomDropDownValues { get; set; }

        public bool IsObsolete { get; set; }

        public bool IsGlobal { get; set; }

        public bool VisibleInSettings { get; set; }

        public bool EditableInSettings { get; set; }

        public bool VisibleInMeasurements { get; set; }

        public bool EditableInMeasurements { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// Ids of the value entries attached to this limit, empty by default.
        /// </summary>
        public List<int> ValueInfoIds { get; set; } = new List<int>();

        public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();

        public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } = new List<InstrumentSupportInfo>();

        public string KeyStringName { get; set; }

        /// <summary>
        /// Provides the Caption member that IObjectWithCaption requires.
        /// </summary>
        public string Caption { get; set; }

        public PcProperties PcProperties { get; set; }

        public InstrumentProperties InstrumentProperties { get; set; }
    }
}
