/*
 * Repository for units that maps Id, Name, CodedValue and DisplayValue to protobuf-net fields 1 to
 * 4 and supplies its binary file name.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class UnitInfo : GeneralLogicRepository<Models.CommonModels.UnitInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.UnitInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.UnitInfo.Name));
			metaType.Add(i++, nameof(Models.CommonModels.UnitInfo.CodedValue));
			// Last registered field, so it is number 4 and i is not incremented.
			metaType.Add(i, nameof(Models.CommonModels.UnitInfo.DisplayValue));
		}

		protected override string Filename { get; } = "UnitInfoBinary.bin";
	}
}
