/*
 * Maps the six members of ObjectMeasurementResultInfo to protobuf field numbers 1 to 6 and names
 * its binary file. The repository name adds a Base prefix to the model's name.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class BaseObjectMeasurementResultInfo : GeneralLogicRepository<ObjectMeasurementResultInfo>
	{
		/// <summary>
		/// No BaseId is mapped here, so Notes is field 6; adding a member means changing that call
		/// to index++.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(ObjectMeasurementResultInfo.Id));
			metaType.Add(index++, nameof(ObjectMeasurementResultInfo.Name));
			metaType.Add(index++, nameof(ObjectMeasurementResultInfo.Caption));
			metaType.Add(index++, nameof(ObjectMeasurementResultInfo.Description));
			metaType.Add(index++, nameof(ObjectMeasurementResultInfo.LangId));
			metaType.Add(index, nameof(ObjectMeasurementResultInfo.Notes));
		}

		protected override string Filename { get; } = "LangTrBaseObjectMeasurementResultInfoBinary.bin";
	}
}
