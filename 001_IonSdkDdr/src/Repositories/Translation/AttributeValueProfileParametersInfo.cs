/*
 * Maps the seven members of the AttributeValueProfileParametersInfo translation model to protobuf
 * field numbers 1 to 7 and names its binary file. The alias keeps the model distinct from this
 * same-named class.
 */
using AttributeValueProfileParametersTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueProfileParametersInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueProfileParametersInfo : GeneralLogicRepository<AttributeValueProfileParametersTranslationDataModel>
	{
		/// <summary>
		/// Id is 1, LangId 5, BaseId 6 and Notes 7. Reordering would renumber the fields and make
		/// existing data decode into different members.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueProfileParametersTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueProfileParametersTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueProfileParametersInfoBinary.bin";
	}
}
