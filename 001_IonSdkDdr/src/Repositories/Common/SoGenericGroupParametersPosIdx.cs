/*
 * Repository for parameter positions within generic groups. It maps GuId, SoId, ParamId, GroupGuid
 * and PossIdx to protobuf-net fields 1 to 5.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class SoGenericGroupParametersPosIdx : GeneralLogicRepository<Models.CommonModels.SoGenericGroupParametersPosIdx>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			int i = 1;
			// GuId comes first here, while SoGenericGroupInfo puts SoId first, so the two types
			// number their shared fields differently.
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupParametersPosIdx.GuId));
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupParametersPosIdx.SoId));
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupParametersPosIdx.ParamId));
			// GroupGuid and GuId are separate members with separate field numbers, 4 and 1.
			metaType.Add(i++, nameof(Models.CommonModels.SoGenericGroupParametersPosIdx.GroupGuid));
			metaType.Add(i, nameof(Models.CommonModels.SoGenericGroupParametersPosIdx.PossIdx));
		}

		protected override string Filename { get; } = "SoGenericGroupParametersPosIdx.bin";
	}
}
