/*
 * Repository for generic structure object groups. It maps SoId, GuId, Name, Caption and
 * Description to protobuf-net fields 1 to 5, and it registers no Id field.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class SoGenericGroupInfo : GeneralLogicRepository<Models.CommonModels.SoGenericGroupInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupInfo.SoId));
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupInfo.GuId));
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupInfo.Name));
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupInfo.Caption));
			metaType.Add(i, nameof(Models.CommonModels.SoGenericGroupInfo.Description));
		}

		/// <summary>
		/// This file name has no Binary suffix, unlike most other repositories here, so it does not
		/// follow the pattern Name plus Binary.bin.
		/// </summary>
		protected override string Filename { get; } = "SoGenericGroupInfo.bin";
	}
}
