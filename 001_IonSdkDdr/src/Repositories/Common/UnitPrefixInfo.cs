/*
 * Repository for unit prefixes that maps Id, Name, Factor and CodedValue to protobuf-net fields 1
 * to 4 and supplies its binary file name.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class UnitPrefixInfo : GeneralLogicRepository<Models.CommonModels.UnitPrefixInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.UnitPrefixInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.UnitPrefixInfo.Name));
			// Factor takes field 3 because it follows Id and Name.
			metaType.Add(i++, nameof(Models.CommonModels.UnitPrefixInfo.Factor));
			metaType.Add(i, nameof(Models.CommonModels.UnitPrefixInfo.CodedValue));
		}

		protected override string Filename { get; } = "UnitPrefixInfoBinary.bin";
	}
}
