/*
 * Wraps a structure-object parent record, exposing its StructureObjectId and its region list.
 * SimpleRegionInfoList returns the model's own List, so changes made through it reach the model.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.StructureObjectsModels.StructureObjectParentInfo"/>
    /// </summary>
    public class StructureObjectParentInfo : CompPropWrapper<Models.StructureObjectsModels.StructureObjectParentInfo>, IStructureObjectParentInfo
    {
        public int StructureObjectId => ComPropModel.StructureObjectId;

        public List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList => ComPropModel.RegionInfoList;

        /// <summary>
        /// Converts the simple regions to RegionInfo models and wraps them again on every access.
        /// </summary>
        [Obsolete("Use SimpleRegionInfoList")]
        public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<RegionInfo, Models.CommonModels.RegionInfo>(BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(ComPropModel.RegionInfoList));
    }
}
