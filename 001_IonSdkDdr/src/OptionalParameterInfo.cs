using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using Ion.Sdk.Ddr.Models.OptionalParameterModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.OptionalParameterModels.OptionalParameterInfo"/>
    /// </summary>
    [DebuggerDisplay("OptionalParameterInfo: Id = {Id}; Name = {Name}")]
    public class OptionalParameterInfo : BaseTranslateWrapper<Models.OptionalParameterModels.OptionalParameterInfo, ParameterOptionalParametersInfo>,
        IValueInfo
    {
        /// <inheritdoc />
        public IEnumerable<IParameterValueInfo> ValueInfoList => BaseWrapper.Default.ConvertListToWrappedParameterValueInfo<Models.OptionalParameterModels.OptionalParameterValueInfo>(DataProvider.Default.GetList<Models.OptionalParameterModels.OptionalParameterValueInfo>((int?)this.BaseModel.Id));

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
        public bool AllowCustumValues => this.BaseModel.AllowCustumValues;

        /// <inheritdoc />
        public bool AllowCustomDropDownValues => this.BaseModel.AllowCustomDropDownValues;

        /// <inheritdoc />
        public bool IsObsolete => BaseModel.IsObsolete;

        /// <inheritdoc />
        public bool IsGlobal => this.BaseModel.IsGlobal;

        /// <inheritdoc />
        public bool VisibleInSettings => this.BaseModel.VisibleInSettings;

        /// <inheritdoc />
        public bool EditableInSettings => this.BaseModel.EditableInSettings;

        /// <inheritdoc />
        public bool VisibleInMeasurements => this.BaseModel.VisibleInMeasurements;

        /// <inheritdoc />
        public bool EditableInMeasurements => this.BaseModel.EditableInMeasurements;

        /// <inheritdoc />
        public bool IsLocked => this.BaseModel.IsLocked;

        /// <inheritdoc />
        public IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList => BaseWrapper.Default.ConvertListToWrappedCompProp<Ddr.InstrumentSupportInfo, Models.InstrumentModels.InstrumentSupportInfo>(this.BaseModel.InstrumentSupportInfoList);
    }
}
