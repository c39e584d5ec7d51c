/*
 * Maps the seven members of the AttributeValueMeasurementLimitInfo translation model to protobuf
 * field numbers 1 to 7 and names its binary file. The alias gives the model a name distinct from
 * this class's own.
 */
using AttributeValueMeasurementLimitTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueMeasurementLimitInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueMeasurementLimitInfo : GeneralLogicRepository<AttributeValueMeasurementLimitTranslationDataModel>
	{
		/// <summary>
		/// BaseId sits at 6, between LangId and Notes. Since numbers follow call order, reordering
		/// these lines would change what existing .bin data decodes into.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueMeasurementLimitTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueMeasurementLimitTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueMeasurementLimitInfoBinary.bin";
	}
}
