/*
 * Export shape for a parameter-like item: name, key string, caption, PC and instrument properties,
 * value-info ids and regions. Every member is settable except Id, which is read-only.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Interfaces
{
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.PropertiesModels;
    public interface IExportModel
    {
        int Id { get; }
        string Name { get; set; }
        string KeyStringName { get; set; }
        string Caption { get; set; }

        PcProperties PcProperties { get; set; }

        InstrumentProperties InstrumentProperties { get; set; }

        List<int> ValueInfoIds { get; set; }
        List<SimpleRegionInfo> RegionInfoList { get; set; }
    }
}
