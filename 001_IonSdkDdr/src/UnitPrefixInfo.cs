using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.CommonModels.UnitPrefixInfo"/>
    /// </summary>
    [DebuggerDisplay("UnitPrefixInfo: Id = {Id}; Name = {Name}")]
    public class UnitPrefixInfo : BaseWrapper<Models.CommonModels.UnitPrefixInfo>, IUnitPrefixInfo
    {
        /// <inheritdoc />
        public string CodedValue => this.BaseModel.CodedValue;

        /// <inheritdoc />
        public double Factor => this.BaseModel.Factor;

        /// <inheritdoc />
        /// <remarks>Since this is a language independent object we can just return name.</remarks>
        public string GetText(LanguageInfo languageInfo)
        {
            // Prefixes are language independent, so every language, including a null languageInfo,
            // gets Name; Factor is returned unchanged from the model.
            return this.BaseModel.Name;
        }
    }
}
