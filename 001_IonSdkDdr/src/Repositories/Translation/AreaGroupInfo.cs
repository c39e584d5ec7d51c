/*
 * Maps the six members of the translation AreaGroupInfo model to protobuf field numbers 1 to 6.
 * The alias gives the model a name distinct from this repository class, which has the same simple
 * name.
 */
using ProtoBuf.Meta;
using AreaGroupTranslationDataModel = Ion.Sdk.Ddr.Models.LanguageTranslationModels.AreaGroupInfo;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class AreaGroupInfo : GeneralLogicRepository<AreaGroupTranslationDataModel>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(AreaGroupTranslationDataModel.Id));
			metaType.Add(index++, nameof(AreaGroupTranslationDataModel.Name));
			metaType.Add(index++, nameof(AreaGroupTranslationDataModel.Caption));
			metaType.Add(index++, nameof(AreaGroupTranslationDataModel.Description));
			metaType.Add(index++, nameof(AreaGroupTranslationDataModel.LangId));
			// Notes takes the last number, 6; unlike the attribute-value translations, this model
			// has no BaseId field.
			metaType.Add(index,   nameof(AreaGroupTranslationDataModel.Notes));
		}

		protected override string Filename { get; } = "LangTrAreaGroupInfoBinary.bin";
	}
}
