/*
 * Identifies a region by a pair of ids, a master RegionId and a ChildRegionId, with value equality
 * on both ids. Equals, the == operator and the nested Comparer all compare the two ids field by
 * field. The extensions build a Region from an IRegionInfo and pass both ids to RegionHelper for
 * membership checks against region lists.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;

namespace Ion.Sdk.Idi
{
    [DebuggerDisplay("RegionID: {RegionId}, ChildRegionId: {ChildRegionId}")]
    public struct Region
    {
        /// <summary>
        /// The default struct value, with both ids zero.
        /// </summary>
        public static readonly Region Undefined = new Region();
        public uint RegionId { get; private set; }
        public uint ChildRegionId { get; private set; }

        public bool Equals(Region other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Region))
            {
                return false;
            }
            Region region = (Region)obj;
            return Equals(region);
        }
        public override int GetHashCode()
        {
            // XOR of the two ids: any pair with equal ids hashes to 0, and swapped pairs collide,
            // e.g. (3,5) and (5,3) both give 6.
            return (int) (RegionId ^ ChildRegionId);
        }
        public static bool operator ==(Region x, Region y)
        {
            return x.RegionId == y.RegionId && x.ChildRegionId == y.ChildRegionId;
        }

        public static bool operator !=(Region x, Region y)
        {
            return !(x == y);
        }

        /// <summary>
        /// For use as a dictionary or set comparer; it gives the same equality and the same
        /// XOR-based hash as the struct itself.
        /// </summary>
        public class Comparer : EqualityComparer<Region>
        {
            public override bool Equals(Region x, Region y)
            {
                return x.RegionId == y.RegionId && x.ChildRegionId == y.ChildRegionId;
            }

            public override int GetHashCode(Region obj)
            {
                return (obj.RegionId ^ obj.ChildRegionId).GetHashCode();
            }
        }

        public Region(uint regionId, uint childRegionId)
        {
            RegionId = regionId;
            ChildRegionId = childRegionId;
        }

        /// <summary>
        /// The master region id becomes RegionId and the region's own Id becomes ChildRegionId;
        /// MasterRegionInfoId must have a value.
        /// </summary>
        public Region(IRegionInfo regionInfo) : this((uint)regionInfo.MasterRegionInfoId.Value, (uint)((IIdentifiableObject)regionInfo).Id)
        {
        }
    }

    public static class RegionExtensions
    {
        /// <summary>
        /// Both overloads pass the two ids separately, so the list types only need to be ones
        /// RegionHelper accepts.
        /// </summary>
        public static bool IsInRegion(this Region region, IEnumerable<Ddr.RegionInfo> regionInfoList)
        {
            return RegionHelper.IsInRegion(region.RegionId, region.ChildRegionId, regionInfoList);
        }

        public static bool IsInRegion(this Region region, IEnumerable<SimpleRegionInfo> regionsList)
        {
            return RegionHelper.IsInRegion(region.RegionId, region.ChildRegionId, regionsList);
        }

        public static Region ToRegion(this IRegionInfo regionInfo)
        {
            return new Region(regionInfo);
        }
    }
}
