/*
 * Wraps a measurement model and turns the ids it stores into wrapped catalogue objects. Each
 * id-list property resolves its ids through DataProvider.Default.GetListFromIds and then a
 * BaseWrapper converter, and it does this on every read. The two limit-with-comparer lists are
 * stored inside the model and are converted with ConvertListToWrappedCompProp without any lookup.
 * InstrumentSupportInfoList and SimpleRegionInfoList hand out the model's own lists unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementInfo : BaseTranslateWrapper<Models.MeasurementModels.MeasurementInfo, ObjectMeasurementsInfo>, IMeasurementInfo
    {
        public IEnumerable<IFormulaInfo> FormulaInfoList => BaseWrapper.Default.ConvertListToWrapped<FormulaInfo, Models.CommonModels.FormulaInfo>(DataProvider.Default.GetListFromIds<Models.CommonModels.FormulaInfo>(BaseModel.FormulaInfoIds));

        public IEnumerable<MeasurementGraphInfo> GraphInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementGraphInfo, Models.MeasurementModels.MeasurementGraphInfo>(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementGraphInfo>(BaseModel.GraphInfoIds));

        /// <summary>
        /// Unlike the other lists, this one is not converted to InstrumentSupportInfo wrappers. Its
        /// items are of the model type.
        /// </summary>
        public IEnumerable<Models.InstrumentModels.InstrumentSupportInfo> InstrumentSupportInfoList => BaseModel.InstrumentSupportInfoList;

        /// <summary>
        /// Parameters and sub-parameters both read MeasurementParameterInfo models and use the
        /// parameter-specific converter. They differ only in which id list they take.
        /// </summary>
        public IEnumerable<IParameterInfo> ParameterInfoList => BaseWrapper.Default.ConvertListToWrappedParameterInfo(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementParameterInfo>(BaseModel.ParameterInfoIds));

        public IEnumerable<IParameterInfo> SubParameterInfoList => BaseWrapper.Default.ConvertListToWrappedParameterInfo(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementParameterInfo>(BaseModel.SubParameterInfoIds));

        /// <summary>
        /// Marked obsolete. On every read it builds RegionInfo models from the simple region list
        /// and then wraps them.
        /// </summary>
        [Obsolete("Use SimpleRegionInfoList")]
        public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<RegionInfo, Models.CommonModels.RegionInfo>(BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(BaseModel.RegionInfoList));

        /// <summary>
        /// Returns the model's List itself, not a copy, so adding or removing entries changes the
        /// model.
        /// </summary>
        public List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList => BaseModel.RegionInfoList;

        public IEnumerable<IMeasurementResultInfo> ResultInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementResultInfo, Models.MeasurementModels.MeasurementResultInfo>(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementResultInfo>(BaseModel.ResultInfoIds));

        public IEnumerable<IMeasurementResultInfo> SubResultInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementResultInfo, Models.MeasurementModels.MeasurementResultInfo>(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementResultInfo>(BaseModel.SubResultInfoIds));

        /// <summary>
        /// These limits are stored inside the model rather than by id, so no DataProvider lookup
        /// happens.
        /// </summary>
        public IEnumerable<IMeasurementResultLimitWithComparerInfo> ResultLimitWithComparerInfoList => BaseWrapper.Default.ConvertListToWrappedCompProp<MeasurementResultLimitWithComparerInfo, Models.MeasurementModels.MeasurementResultLimitWithComparerInfo>(BaseModel.ResultLimitWithComparerInfoList);

        public IEnumerable<IMeasurementResultLimitWithComparerInfo> SubResultLimitWithComparerInfoList => BaseWrapper.Default.ConvertListToWrappedCompProp<MeasurementResultLimitWithComparerInfo, Models.MeasurementModels.MeasurementResultLimitWithComparerInfo>(BaseModel.SubResultLimitWithComparerInfoList);

        public bool IsObsolete => BaseModel.IsObsolete;
    }
}
