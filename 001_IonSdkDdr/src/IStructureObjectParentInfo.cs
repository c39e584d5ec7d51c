/*
 * Refers to a parent structure object by id and carries its region list. RegionInfoList remains
 * only as an obsolete alternative.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    public interface IStructureObjectParentInfo
    {
        int StructureObjectId { get; }

        List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList { get; }

        [Obsolete("Use SimpleRegionInfoList")]
        IEnumerable<RegionInfo> RegionInfoList { get; }
    }
}
