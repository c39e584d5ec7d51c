/*
 * Repository for parameter translation records: it gives the binary file name and a six-member
 * protobuf-net layout numbered in call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ParameterParametersInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ParameterParametersInfo>
    {
        protected override string Filename => "LangTrParameterParametersInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            // The counter begins at 1 because protobuf field numbers must be positive.
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.Description));
            // LangId is field 5. Swapping it with Description (4) would read each stored value
            // into the other property.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ParameterParametersInfo.Notes));
        }
    }
}
