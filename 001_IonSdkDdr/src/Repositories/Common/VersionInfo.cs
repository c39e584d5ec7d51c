/*
 * Repository for version records that maps Id, Name and Version to protobuf-net fields 1, 2 and 3
 * and supplies its binary file name.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class VersionInfo : GeneralLogicRepository<Models.CommonModels.VersionInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.VersionInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.VersionInfo.Name));
			// Version is the last field, number 3, so i is not incremented.
			metaType.Add(i, nameof(Models.CommonModels.VersionInfo.Version));
		}

		protected override string Filename { get; } = "VersionInfoBinary.bin";
	}
}
