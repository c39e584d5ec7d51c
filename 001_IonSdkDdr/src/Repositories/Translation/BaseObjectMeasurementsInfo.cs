/*
 * Maps the six members of ObjectMeasurementsInfo to protobuf field numbers 1 to 6 and names its
 * binary file.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class BaseObjectMeasurementsInfo : GeneralLogicRepository<ObjectMeasurementsInfo>
	{
		/// <summary>
		/// Like the other Base-prefixed translations, there is no BaseId, and Notes is the last
		/// number, 6.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(ObjectMeasurementsInfo.Id));
			metaType.Add(index++, nameof(ObjectMeasurementsInfo.Name));
			metaType.Add(index++, nameof(ObjectMeasurementsInfo.Caption));
			metaType.Add(index++, nameof(ObjectMeasurementsInfo.Description));
			metaType.Add(index++, nameof(ObjectMeasurementsInfo.LangId));
			metaType.Add(index, nameof(ObjectMeasurementsInfo.Notes));
		}

		protected override string Filename { get; } = "LangTrBaseObjectMeasurementsInfoBinary.bin";
	}
}
