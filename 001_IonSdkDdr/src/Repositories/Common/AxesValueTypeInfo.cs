/*
 * Repository for axes value types that maps Id and Name to protobuf-net fields 1 and 2 and
 * supplies its binary file name. The class shares the model's name, so the model is written with
 * its namespace.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class AxesValueTypeInfo : GeneralLogicRepository<Models.CommonModels.AxesValueTypeInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			// Post-increment gives Id field 1 and leaves i at 2 for Name; the last Add has no
			// increment because no field follows it.
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.AxesValueTypeInfo.Id));
			metaType.Add(i, nameof(Models.CommonModels.AxesValueTypeInfo.Name));
		}

		protected override string Filename { get; } = "AxesValueTypeInfoBinary.bin";
	}
}
