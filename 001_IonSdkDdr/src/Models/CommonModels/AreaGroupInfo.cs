/*
 * Area group with a keystring name, caption, description and obsolete flag. Its region list and
 * instrument support list both start empty rather than null, so entries can be added without a
 * null check.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    [DebuggerDisplay("AreaGroupInfo: Id = {Id}; Name = {Name}")]
    public class AreaGroupInfo : Model, ILargeModelToDict
    {
        public string KeyStringName { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public bool IsObsolete { get; set; }

        public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();

        public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } = new List<InstrumentSupportInfo>();
    }
}
