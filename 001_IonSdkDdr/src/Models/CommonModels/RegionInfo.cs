/*
 * Region with an obsolete flag, a uint MaskValue and a MasterRegionInfoId that is null when no
 * master region is set.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("RegionInfo: Id = {Id}; Name = {Name}")]
    public class RegionInfo : Model
    {
        public bool IsObsolete { get; set; }

        public uint MaskValue { get; set; }

        public int? MasterRegionInfoId { get; set; }
    }
}
