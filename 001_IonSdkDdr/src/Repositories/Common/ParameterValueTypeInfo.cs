/*
 * Repository for parameter value types that registers only Id and Name, as protobuf-net fields 1
 * and 2, and supplies its binary file name.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class ParameterValueTypeInfo : GeneralLogicRepository<Models.CommonModels.ParameterValueTypeInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.ParameterValueTypeInfo.Id));
			metaType.Add(i, nameof(Models.CommonModels.ParameterValueTypeInfo.Name));
		}

		protected override string Filename { get; } = "ParameterValueTypeInfoBinary.bin";
	}
}
