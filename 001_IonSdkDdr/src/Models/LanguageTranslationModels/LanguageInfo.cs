/*
 * Translation row for languages that also carries a language code string.
 */
namespace Ion.Sdk.Ddr.Models.LanguageTranslationModels
{
    using Ion.Sdk.Ddr.Models.Base;

    public class LanguageInfo : TranslationModel, IBaseTrModelNoBaseId
    {
        public string Code { get; set; }
    }
}
