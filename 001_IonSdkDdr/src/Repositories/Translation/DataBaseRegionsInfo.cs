/*
 * Maps the seven members of DataRegionsInfo to protobuf field numbers 1 to 7 and names its binary
 * file.
 */
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr.Repositories.Translation
{
	public class DataBaseRegionsInfo : GeneralLogicRepository<DataRegionsInfo>
	{
		/// <summary>
		/// Unlike the Base-prefixed translations, this one maps BaseId at 6, so Notes becomes 7.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(DataRegionsInfo.Id));
			metaType.Add(index++, nameof(DataRegionsInfo.Name));
			metaType.Add(index++, nameof(DataRegionsInfo.Caption));
			metaType.Add(index++, nameof(DataRegionsInfo.Description));
			metaType.Add(index++, nameof(DataRegionsInfo.LangId));
			metaType.Add(index++, nameof(DataRegionsInfo.BaseId));
			metaType.Add(index, nameof(DataRegionsInfo.Notes));
		}

		protected override string Filename { get; } = "LangTrDataBaseRegionsInfoBinary.bin";
	}
}
