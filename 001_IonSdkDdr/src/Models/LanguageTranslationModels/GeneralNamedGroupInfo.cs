/*
 * Translation row for a named group that adds the group's GuId string, its type and a TrIndex.
 */
namespace Ion.Sdk.Ddr.Models.LanguageTranslationModels
{
    using Ion.Sdk.Ddr.Models.Base;

    public class GeneralNamedGroupInfo : TranslationModel, IBaseTrModelNoBaseId
    {
        public string GroupGuId { get; set; }

        public int GroupTypeId { get; set; }

        public int TrIndex { get; set; }
    }
}
