/*
 * Repository for optional parameter translation records: it names the binary file and registers
 * six members with protobuf-net, numbered by position starting at 1.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ParameterOptionalParametersInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ParameterOptionalParametersInfo>
    {
        protected override string Filename => "LangTrParameterOptionalParametersInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Id is 1 and Name is 2. Caption, Description, LangId and Notes follow as 3 to 6, so
            // the order of these lines is the stored layout.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ParameterOptionalParametersInfo.Notes));
        }
    }
}
