/*
 * Wraps an inspection model of a measurement. Its data type is looked up by id, while its
 * instrument support and region lists are stored inside the model. Its flags and parent id pass
 * straight through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementInspectionInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementInspectionInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementInspectionInfo : BaseTranslateWrapper<Models.MeasurementModels.MeasurementInspectionInfo, InspectionsInfo>, IMeasurementInspectionInfo
    {
        /// <summary>
        /// Looks up DataTypeId through DataProvider.Default and wraps the result, on every read.
        /// </summary>
        public IMeasurementInspectionDataTypeInfo DataTypeInfo => BaseWrapper.Default.ConvertToWrapped<MeasurementInspectionDataTypeInfo, Models.MeasurementModels.MeasurementInspectionDataTypeInfo>(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementInspectionDataTypeInfo>(BaseModel.DataTypeId));

        public IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList => BaseWrapper.Default.ConvertListToWrappedCompProp<InstrumentSupportInfo, Models.InstrumentModels.InstrumentSupportInfo>(BaseModel.InstrumentSupportInfoList);

        public bool IsObsolete => BaseModel.IsObsolete;

        public bool IsVisible => BaseModel.IsVisible;

        /// <summary>
        /// Null when the model has no parent inspection id set.
        /// </summary>
        public int? ParentInspectionInfoId => BaseModel.ParentInspectionInfoId;

        /// <summary>
        /// Returns the model's list itself, so changes to it change the model.
        /// </summary>
        public List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList => BaseModel.RegionInfoList;

        [Obsolete("Use SimpleRegionInfoList")]
        public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<RegionInfo, Models.CommonModels.RegionInfo>(BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(BaseModel.RegionInfoList));

        /// <summary>
        /// Casts the stored type id without a check. Values with no named member pass through as
        /// plain numbers.
        /// </summary>
        public MeasurementInspectionType Type => (MeasurementInspectionType)BaseModel.MeasurementInspectionTypeId;
    }
}
