/*
 * Maps the six members of ObjectStructureObjectsInfo to protobuf field numbers 1 to 6 and names
 * its binary file.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class BaseObjectStructureObjectsInfo : GeneralLogicRepository<ObjectStructureObjectsInfo>
	{
		/// <summary>
		/// Numbers follow call order, with Id at 1 and Notes at 6. Moving a line would renumber the
		/// members after it.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(ObjectStructureObjectsInfo.Id));
			metaType.Add(index++, nameof(ObjectStructureObjectsInfo.Name));
			metaType.Add(index++, nameof(ObjectStructureObjectsInfo.Caption));
			metaType.Add(index++, nameof(ObjectStructureObjectsInfo.Description));
			metaType.Add(index++, nameof(ObjectStructureObjectsInfo.LangId));
			metaType.Add(index, nameof(ObjectStructureObjectsInfo.Notes));
		}

		protected override string Filename { get; } = "LangTrBaseObjectStructureObjectsInfoBinary.bin";
	}
}
