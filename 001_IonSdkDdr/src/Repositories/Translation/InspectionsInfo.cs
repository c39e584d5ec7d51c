/*
 * Repository for inspection translation records: it names the binary file and registers six
 * members with protobuf-net, numbered by call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class InspectionsInfo : GeneralLogicRepository<Models.LanguageTranslationModels.InspectionsInfo>
    {
        protected override string Filename => "LangTrInspectionsInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // The layout is Id 1, Name 2, Caption 3, Description 4, LangId 5 and Notes 6.
            // Reordering these lines would read each stored field into a different property.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.InspectionsInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.InspectionsInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.InspectionsInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.InspectionsInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.InspectionsInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.InspectionsInfo.Notes));
        }
    }
}
