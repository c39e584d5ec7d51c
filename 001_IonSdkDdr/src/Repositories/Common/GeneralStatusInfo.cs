/*
 * Repository for general statuses that maps Id, Name and GenStatus to protobuf-net fields 1, 2 and
 * 3 and supplies its binary file name.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class GeneralStatusInfo : GeneralLogicRepository<Models.CommonModels.GeneralStatusInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.GeneralStatusInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.GeneralStatusInfo.Name));
			// Last field, so it takes i without incrementing; a new field goes after it as number
			// 4.
			metaType.Add(i, nameof(Models.CommonModels.GeneralStatusInfo.GenStatus));
		}

		protected override string Filename { get; } = "GeneralStatusInfoBinary.bin";
	}
}
