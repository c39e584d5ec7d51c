/*
 * A serializable pair of a region id and a child region id, with a constructor that copies both
 * from another region.
 */
using System;

namespace Ion.Sdk.Ici.Data.Common {
    [Serializable]
    class IciRegion {
        public uint RegionId { get; set; }

        public uint ChildRegionId { get; set; }

        public IciRegion() {}

        public IciRegion(IciRegion source) {
            RegionId = source.RegionId;
            ChildRegionId = source.ChildRegionId;
        }
    }
}
