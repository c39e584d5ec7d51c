/*
 * Repository for language records: it gives the binary file name and a seven-member protobuf-net
 * layout numbered in call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class LanguageInfo : GeneralLogicRepository<Models.LanguageTranslationModels.LanguageInfo>
    {
        protected override string Filename => "LangTrLanguageInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.Id));
            // LangId is field 2 here, ahead of Name at 3, unlike the other translation layouts
            // where it comes fifth. Code takes 6 and Notes 7.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.LangId));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.LanguageInfo.Code));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.LanguageInfo.Notes));
        }
    }
}
