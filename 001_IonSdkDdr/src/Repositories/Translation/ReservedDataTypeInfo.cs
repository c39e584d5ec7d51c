/*
 * Repository for reserved data type translation records: it gives the binary file name and a
 * six-member protobuf-net layout, numbered 1 to 6 by call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ReservedDataTypeInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ReservedDataTypeInfo>
    {
        protected override string Filename => "LangTrReservedDataTypeInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Id and Name are fields 1 and 2, then Caption 3, Description 4, LangId 5 and Notes 6.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ReservedDataTypeInfo.Notes));
        }
    }
}
