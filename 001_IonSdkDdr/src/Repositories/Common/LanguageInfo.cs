/*
 * Repository for languages that maps Id, Name, Code, BaseLanguageInfoId and IsObsolete to
 * protobuf-net fields 1 through 5.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class LanguageInfo : GeneralLogicRepository<Models.CommonModels.LanguageInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.LanguageInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.LanguageInfo.Name));
			metaType.Add(i++, nameof(Models.CommonModels.LanguageInfo.Code));
			// Field 4; moving it above Code would swap the numbers of the two fields.
			metaType.Add(i++, nameof(Models.CommonModels.LanguageInfo.BaseLanguageInfoId));
			metaType.Add(i, nameof(Models.CommonModels.LanguageInfo.IsObsolete));
		}

		protected override string Filename { get; } = "LanguageInfoBinary.bin";
	}
}
