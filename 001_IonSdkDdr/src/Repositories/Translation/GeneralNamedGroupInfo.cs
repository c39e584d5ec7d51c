/*
 * Repository for named group translation records: it names the binary file and registers nine
 * members with protobuf-net, numbered from 1 in call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class GeneralNamedGroupInfo : GeneralLogicRepository<Models.LanguageTranslationModels.GeneralNamedGroupInfo>
    {
        protected override string Filename => "LangTrGeneralNamedGroupInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Fields 1 to 6 match the six-member translation layouts (Id, Name, Caption,
            // Description, LangId, Notes). This layout adds GroupGuId at 7, GroupTypeId at 8 and
            // TrIndex at 9.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.LangId));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.Notes));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.GroupGuId));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.GroupTypeId));
            // TrIndex closes the list at 9, written without ++ because the counter is not read
            // again.
            metaType.Add(index, nameof(Models.LanguageTranslationModels.GeneralNamedGroupInfo.TrIndex));
        }
    }
}
