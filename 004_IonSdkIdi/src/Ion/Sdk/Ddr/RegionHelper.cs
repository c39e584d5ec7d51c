using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Models.CommonModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Tells whether a region (a master region and one of its child regions) is among the regions of a catalogue entry.
    /// A child region id of 0 stands for the master region alone.
    /// </summary>
    internal static class RegionHelper
    {
        public static bool IsInRegion(uint regionId, uint childRegionId, IEnumerable<SimpleRegionInfo> regions)
        {
            return regions != null && regions.Any(a => a.Id == regionId
                && (childRegionId == 0 || a.GetChildRegions().Contains((int)childRegionId)));
        }

        public static bool IsInRegion(uint regionId, uint childRegionId, IEnumerable<IRegionInfo> regions)
        {
            return regions != null && (childRegionId == 0
                ? regions.Any(a => a.Id == regionId && a.MasterRegionInfoId == null)
                : regions.Any(a => a.Id == childRegionId && a.MasterRegionInfoId == regionId));
        }
    }
}
