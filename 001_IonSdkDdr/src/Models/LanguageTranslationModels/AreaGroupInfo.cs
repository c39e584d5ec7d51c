/*
 * Translation row for area groups that adds nothing to TranslationModel's fields.
 */
namespace Ion.Sdk.Ddr.Models.LanguageTranslationModels
{
    using Ion.Sdk.Ddr.Models.Base;

    public class AreaGroupInfo : TranslationModel, IBaseTrModelNoBaseId
    {
    }
}
