/*
 * Repository for measurement parameter translation records: it gives the binary file name and a
 * six-member protobuf-net layout, numbered from 1 in the order of the calls.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Translation
{
    public class ParameterMeasurementParameterInfo : GeneralLogicRepository<Models.LanguageTranslationModels.ParameterMeasurementParameterInfo>
    {
        protected override string Filename => "LangTrParameterMeasurementParameterInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.Id));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.Name));
            // Caption (3) and Description (4) follow Id and Name. LangId is 5 and Notes is 6, with
            // index left un-incremented on the final call.
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.Caption));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.Description));
            metaType.Add(index++, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.LangId));
            metaType.Add(index, nameof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo.Notes));
        }
    }
}
