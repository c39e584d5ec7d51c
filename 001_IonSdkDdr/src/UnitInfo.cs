using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.CommonModels.UnitInfo"/>
    /// </summary>
    [DebuggerDisplay("UnitInfo: Id = {Id}; Name = {Name}")]
    public class UnitInfo : BaseWrapper<Models.CommonModels.UnitInfo>, IUnitInfo
    {
        /// <inheritdoc />
        public string CodedValue => this.BaseModel.CodedValue;

        /// <inheritdoc />
        public string DisplayValue => this.BaseModel.DisplayValue;

        /// <inheritdoc />
        /// <remarks>Since this is a language independent object we can just return name.</remarks>
        public string GetText(LanguageInfo languageInfo)
        {
            // Units are language independent, so every language, including a null languageInfo,
            // gets the same Name.
            return this.BaseModel.Name;
        }
    }
}
