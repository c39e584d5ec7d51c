/*
 * Fuse entry that points to its fuse type through FuseTypeId. Its rated current, disconnection
 * time and value are all held as strings, next to an obsolete flag and a region list that starts
 * empty.
 */
namespace Ion.Sdk.Ddr.Models.FuseModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;

    [DebuggerDisplay("FuseInfo: Id = {Id}; Name = {Name}")]
    public class FuseInfo : Model, ILargeModelToDict
    {
        public int FuseTypeId { get; set; }

        public string RatedCurrent { get; set; }

        public string DisconnectionTime { get; set; }

        public string Value { get; set; }

        public bool IsObsolete { get; set; }

        public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
    }
}
