/*
 * Maps the seven members of the AttributeValueMeasurementParameterInfo translation model to
 * protobuf field numbers 1 to 7 and names its binary file. The alias keeps the model's name apart
 * from this class's identical name.
 */
using AttributeValueMeasurementParameterTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueMeasurementParameterInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueMeasurementParameterInfo : GeneralLogicRepository<AttributeValueMeasurementParameterTranslationDataModel>
	{
		/// <summary>
		/// The layout matches the other attribute-value translations: Id is 1, LangId 5, BaseId 6
		/// and Notes 7. Appending a member requires turning the final call into index++.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueMeasurementParameterTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueMeasurementParameterTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueMeasurementParameterInfoBinary.bin";
	}
}
