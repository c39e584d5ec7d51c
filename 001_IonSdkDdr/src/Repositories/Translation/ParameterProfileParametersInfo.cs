/*
 * Repository for profile parameter translation records: it names the binary file and registers six
 * members with protobuf-net, each numbered by its place in the list.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ParameterProfileParametersInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ParameterProfileParametersInfo>
    {
        protected override string Filename => "LangTrParameterProfileParametersInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.LangId));
            // Notes takes the last number, 6, after LangId at 5. A new member appended below would
            // become 7 without touching the existing fields.
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ParameterProfileParametersInfo.Notes));
        }
    }
}
