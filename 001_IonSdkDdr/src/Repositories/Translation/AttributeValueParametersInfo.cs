/*
 * Maps the seven members of the AttributeValueParametersInfo translation model to protobuf field
 * numbers 1 to 7 and names its binary file. The alias avoids using the repository's own name.
 */
using AttributeValueParametersTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueParametersInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AttributeValueParametersInfo : GeneralLogicRepository<AttributeValueParametersTranslationDataModel>
	{
		/// <summary>
		/// The numbers come from the order of the calls, so keeping this order keeps existing .bin
		/// records readable.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.Id));
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.Name));
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.Description));
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.LangId));
			metaType.Add(index++, nameof(AttributeValueParametersTranslationDataModel.BaseId));
			metaType.Add(index, nameof(AttributeValueParametersTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAttributeValueParametersInfoBinary.bin";
	}
}
