using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Interfaces;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Interfaces.IParameterValueInfoModel"/>
    /// </summary>
    [DebuggerDisplay("ParameterValueInfo: Id = {Id}; Name = {Name}")]
    public class ParameterValueInfo : BaseWrapper<Interfaces.IParameterValueInfoModel>, IParameterValueInfo
    {
        /// <inheritdoc />
        public List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList => this.BaseModel.RegionInfos;

        /// <inheritdoc />
        [Obsolete("Use SimpleRegionInfoList")]
        public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<Ddr.RegionInfo, Models.CommonModels.RegionInfo>(BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(this.BaseModel.RegionInfos));

        /// <inheritdoc />
        public bool IsDefaultValue => this.BaseModel.IsDefaultValue;

        /// <inheritdoc />
        public bool IsObsolete => BaseModel.IsObsolete;

        /// <inheritdoc />
        public ParameterChildType ChildTypeId => (ParameterChildType) this.BaseModel.ChildTypeId;

        /// <inheritdoc />
        public int? ChildId => this.BaseModel.ChildId;

        /// <summary>
        /// One factory per wrapper instance; InstrumentSupportInfoList re-queries it on every read
        /// instead of caching a list.
        /// </summary>
        private readonly InstrumentSupportInfo.Factory<Interfaces.IParameterValueInfoModel> instrumentSupportInfoFactory = new InstrumentSupportInfo.Factory<Interfaces.IParameterValueInfoModel>();

        /// <inheritdoc />
        public IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList => this.instrumentSupportInfoFactory.GetInstrumentSupportInfoList(this.BaseModel);

        /// <inheritdoc />
        public int? ParentId => this.BaseModel.ParentId;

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
                    // Empty or null caption falls back to Name, so the -1 path never yields an
                    // empty string while Name is set.
                    return BaseModel.Name;
                }
                else
                {
                    // A non-empty caption takes precedence over Name for the -1 language id.
                    return BaseModel.Caption;
                }
            }

            // Any language id other than -1 goes to the shared lookup for translated value text.
            return BaseWrapper.Default.GetParameterValueText(this.BaseModel, languageInfo);
        }

        /// <inheritdoc />
        public string GetKeystring(LanguageInfo languageInfo)
        {
            // The key string is read straight from the model and does not depend on the language
            // passed in.
            return this.BaseModel.KeyStringName;
        }
    }
}
