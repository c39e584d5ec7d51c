/*
 * Maps the seven members of the AttributeValueMeasurementResultInfo translation model to protobuf
 * field numbers 1 to 7 and names its binary file. The alias separates the model from this
 * same-named class.
 */
using AttributeValueMeasurementResultTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueMeasurementResultInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueMeasurementResultInfo : GeneralLogicRepository<AttributeValueMeasurementResultTranslationDataModel>
	{
		/// <summary>
		/// Call order fixes the numbers, so Id is 1 and Notes is 7. Inserting a line above Notes
		/// would shift Notes and break existing files.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueMeasurementResultTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueMeasurementResultTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueMeasurementResultInfoBinary.bin";
	}
}
