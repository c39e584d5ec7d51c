/*
 * Wraps a measurement result model and resolves its related data on demand through the shared
 * DataProvider and BaseWrapper helpers. The value list is fetched by passing the result's own Id,
 * cast to int?, as the key. The value type, unit and unit prefix are each fetched by their stored
 * id with the false flag and then wrapped. Every property is expression-bodied, so each read
 * repeats the lookup and the wrapping, and nothing is kept between reads. SimpleRegionInfoList
 * hands back the model's own list rather than a copy. IsObsolete is read through
 * ParameterProperties, which wraps BaseModel.ParameterProperties anew on each access.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using Ion.Sdk.Ddr.Models.MeasurementModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementResultInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementResultInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementResultInfo : BaseTranslateWrapper<Models.MeasurementModels.MeasurementResultInfo, ObjectMeasurementResultInfo>,
        IMeasurementResultInfo
    {
        /// <inheritdoc />
        public IEnumerable<IParameterValueInfo> ValueInfoList => BaseWrapper.Default.ConvertListToWrappedParameterValueInfo<Models.MeasurementModels.MeasurementResultValueInfo>(DataProvider.Default.GetList<Models.MeasurementModels.MeasurementResultValueInfo>((int?)this.BaseModel.Id));

        /// <inheritdoc />
        public IParameterValueTypeInfo ValueDataType => BaseWrapper.Default.ConvertToWrapped<ParameterValueTypeInfo, Models.CommonModels.ParameterValueTypeInfo>(DataProvider.Default.GetModel<Models.CommonModels.ParameterValueTypeInfo>(this.BaseModel.ValueDataTypeId, false));

        /// <inheritdoc />
        public IUnitInfo Unit => BaseWrapper.Default.ConvertToWrapped<UnitInfo, Models.CommonModels.UnitInfo>(DataProvider.Default.GetModel<Models.CommonModels.UnitInfo>(this.BaseModel.UnitId, false));

        /// <inheritdoc />
        public IUnitPrefixInfo UnitPrefix => BaseWrapper.Default.ConvertToWrapped<UnitPrefixInfo, Models.CommonModels.UnitPrefixInfo>(DataProvider.Default.GetModel<Models.CommonModels.UnitPrefixInfo>(this.BaseModel.UnitPrefixId, false));

        /// <inheritdoc />
        public List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList => BaseModel.RegionInfoList;

        /// <inheritdoc />
        [Obsolete("Use SimpleRegionInfoList")]
        public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<Ddr.RegionInfo, Models.CommonModels.RegionInfo>(BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(this.BaseModel.RegionInfoList));

        /// <inheritdoc />
        public bool DisplayUnitAndPrefix => this.BaseModel.DisplayUnitAndPrefix;

        /// <summary>
        /// A single factory is created along with each wrapper, and its generic argument matches
        /// the wrapped model type. InstrumentSupportInfoList passes the current BaseModel to this
        /// factory on every read, so the list it returns reflects the model as it is at that
        /// moment.
        /// </summary>
        private readonly InstrumentSupportInfo.Factory<Models.MeasurementModels.MeasurementResultInfo> instrumentSupportInfoFactory = new InstrumentSupportInfo.Factory<Models.MeasurementModels.MeasurementResultInfo>();

        /// <inheritdoc />
        public IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList => this.instrumentSupportInfoFactory.GetInstrumentSupportInfoList(this.BaseModel);

        /// <inheritdoc />
        public IParameterProperties ParameterProperties => BaseWrapper.Default.ConvertToWrappedCompProp<Ddr.ParameterProperties, Models.PropertiesModels.ParameterProperties>(this.BaseModel.ParameterProperties);

        /// <inheritdoc />
        public bool IsObsolete => this.ParameterProperties.IsObsolete;
    }
}
