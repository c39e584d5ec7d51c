/*
 * Repository for measurement limit translation records: it names the binary file and registers six
 * members with protobuf-net, numbered 1 to 6 by call order.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ParameterMeasurementLimitInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ParameterMeasurementLimitInfo>
    {
        protected override string Filename => "LangTrParameterMeasurementLimitInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.Name));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.Description));
            // LangId is field 5 and Notes, the last, is 6. New members must go after Notes to keep
            // these numbers matching stored data.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo.Notes));
        }
    }
}
