/*
 * Repository for graph value types that maps Id and Name to protobuf-net fields 1 and 2; it uses
 * the same pattern as AxesValueTypeInfo.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class GraphValueTypeInfo : GeneralLogicRepository<Models.CommonModels.GraphValueTypeInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.GraphValueTypeInfo.Id));
			metaType.Add(i, nameof(Models.CommonModels.GraphValueTypeInfo.Name));
		}

		/// <summary>
		/// File name supplied to the base repository for this type.
		/// </summary>
		protected override string Filename { get; } = "GraphValueTypeInfoBinary.bin";
	}
}
