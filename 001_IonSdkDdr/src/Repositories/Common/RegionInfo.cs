/*
 * Repository for regions that maps Id, Name, MaskValue, MasterRegionInfoId and IsObsolete to
 * protobuf-net fields 1 to 5.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class RegionInfo : GeneralLogicRepository<Models.CommonModels.RegionInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.RegionInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.RegionInfo.Name));
			// Field 3; as with every field here, its number comes from its position, so the order
			// is part of the file format.
			metaType.Add(i++, nameof(Models.CommonModels.RegionInfo.MaskValue));
			metaType.Add(i++, nameof(Models.CommonModels.RegionInfo.MasterRegionInfoId));
			metaType.Add(i, nameof(Models.CommonModels.RegionInfo.IsObsolete));
		}

		protected override string Filename { get; } = "RegionInfoBinary.bin";
	}
}
