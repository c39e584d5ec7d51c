/*
 * Maps the seven members of the AttributeValueOptionalParametersInfo translation model to protobuf
 * field numbers 1 to 7 and names its binary file. The alias is singular, but it refers to the
 * same-named model.
 */
using AttributeValueOptionalParameterTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueOptionalParametersInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueOptionalParametersInfo : GeneralLogicRepository<AttributeValueOptionalParameterTranslationDataModel>
	{
		/// <summary>
		/// BaseId is field 6 and Notes field 7. Any new member goes after Notes, and the Notes call
		/// must then use index++ so the numbers stay unique.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueOptionalParameterTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueOptionalParameterTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueOptionalParametersInfoBinary.bin";
	}
}
