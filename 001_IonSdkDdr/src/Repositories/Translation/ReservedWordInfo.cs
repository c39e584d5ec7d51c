/*
 * Repository for reserved word translation records: it names the binary file and registers six
 * members with protobuf-net, numbered from 1 in call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ReservedWordInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ReservedWordInfo>
    {
        /// <summary>
        /// This file name carries the LangTr prefix that the translation repositories share.
        /// </summary>
        protected override string Filename => "LangTrReservedWordInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedWordInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedWordInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedWordInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedWordInfo.Description));
            // LangId is 5 and Notes, the final call, is 6.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedWordInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ReservedWordInfo.Notes));
        }
    }
}
