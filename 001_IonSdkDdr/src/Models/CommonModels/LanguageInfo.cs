/*
 * Language entry with a code and an obsolete flag. BaseLanguageInfoId refers to another language
 * by Id and, being non-nullable, reads zero when unset.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("LanguageInfo: Id = {Id}; Name = {Name}")]
    public class LanguageInfo : Model
    {
        public bool IsObsolete { get; set; }

        public int BaseLanguageInfoId { get; set; }

        public string Code { get; set; }
    }
}
