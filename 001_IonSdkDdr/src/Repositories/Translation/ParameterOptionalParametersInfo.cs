/*
 * Maps the seven members of ParameterOptionalParameterTranslationDataModel, taken from the
 * OptionalParameterModels namespace, to protobuf field numbers 1 to 7, and names its binary file.
 */
using Ion.Sdk.Ddr.Models.OptionalParameterModels;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class ParameterOptionalParametersInfo : GeneralLogicRepository<ParameterOptionalParameterTranslationDataModel>
	{
		/// <summary>
		/// The layout matches the attribute-value translations, with BaseId at 6 and Notes at 7.
		/// Call order fixes the numbers, so reordering breaks existing data.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.Id));
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.Name));
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.Caption));
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.Description));
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.LangId));
			metaType.Add(index++, nameof(ParameterOptionalParameterTranslationDataModel.BaseId));
			metaType.Add(index, nameof(ParameterOptionalParameterTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrParameterOptionalParametersInfoBinary.bin";
	}
}
