using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.Base.IParameterInfo"/>
    /// </summary>
    [DebuggerDisplay("ParameterInfo: Id = {Id}; Name = {Name}")]
    public class ParameterInfo : BaseWrapper<Models.Base.IParameterInfo>, IParameterInfo
    {
        /// <inheritdoc />
        public IEnumerable<IParameterValueInfo> ValueInfoList => BaseWrapper.Default.GetParameterValueInfoList(this.BaseModel);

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
        public PcProperties PcProperties => BaseWrapper.Default.ConvertToWrappedCompProp<Ddr.PcProperties, Models.PropertiesModels.PcProperties>(this.BaseModel.PcProperties);

        /// <inheritdoc />
        public InstrumentProperties InstrumentProperties => BaseWrapper.Default.ConvertToWrappedCompProp<Ddr.InstrumentProperties, Models.PropertiesModels.InstrumentProperties>(this.BaseModel.InstrumentProperties);

        /// <inheritdoc />
        public IParameterProperties ParameterProperties => BaseWrapper.Default.ConvertToWrappedCompProp<Ddr.ParameterProperties, Models.PropertiesModels.ParameterProperties>(this.BaseModel.ParameterProperties);

        /// <inheritdoc />
        public bool IsObsolete => this.ParameterProperties.IsObsolete;

        /// <inheritdoc />
        public bool IsGlobal => this.BaseModel.IsGlobal;

        /// <inheritdoc />
        public int? ParameterInfoPointerId => this.BaseModel.ParameterInfoPointerId;

        /// <inheritdoc />
        public bool IsLocked => this.BaseModel.IsLocked;

        /// <summary>
        /// Each ParameterInfo holds its own factory, and InstrumentSupportInfoList asks it again on
        /// every access, so callers iterating twice trigger two lookups.
        /// </summary>
        private readonly InstrumentSupportInfo.Factory<Models.Base.IParameterInfo> instrumentSupportInfoFactory = new InstrumentSupportInfo.Factory<Models.Base.IParameterInfo>();

        /// <inheritdoc />
        public IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList => this.instrumentSupportInfoFactory.GetInstrumentSupportInfoList(this.BaseModel);

        /// <inheritdoc />
        public IEnumerable<IFormulaInfo> FormulaInfoList => BaseWrapper.Default.ConvertListToWrapped<FormulaInfo, Models.CommonModels.FormulaInfo>(DataProvider.Default.GetListFromIds<Models.CommonModels.FormulaInfo>(BaseModel.FormulaInfoIds));

        /// <inheritdoc />
        public string GetText(LanguageInfo languageInfo)
        {
            //If called with the language info supplied for just default value, 
            //we need to return only the display value.
            if (languageInfo == null || languageInfo.Id == -1)
            {
                // The service doesn't have caption data for definitions.
                if (string.IsNullOrEmpty(BaseModel.Caption))
                {
                    // Definitions carry no caption, so an empty or null Caption falls back to Name
                    // for the -1 language id.
                    return BaseModel.Name;
                }
                else
                {
                    // With language id -1 a non-empty Caption is returned untranslated, skipping
                    // the per-language text lookup.
                    return BaseModel.Caption;
                }
            }

            // Every other language id goes to the shared parameter text lookup. Unlike the
            // value-type and unit properties, which look up related models by id with the false
            // flag, text resolution is delegated entirely.
            return BaseWrapper.Default.GetParameterText(this.BaseModel, languageInfo);
        }
    }
}
