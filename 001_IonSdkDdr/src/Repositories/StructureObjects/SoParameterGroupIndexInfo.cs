/*
 * Repository for structure-object parameter group index records: it names the binary file and
 * registers four members with protobuf-net, numbered 1 to 4.
 */
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.StructureObjects
{
    public class SoParameterGroupIndexInfo : GeneralLogicRepository<Models.StructureObjectsModels.SoParameterGroupIndexInfo>
    {
        protected override string Filename => "SoParameterGroupIndexInfo.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // This layout has no Id or Name member. It starts with StructureObjectId at 1 and
            // ParameterId at 2, then GroupGuId at 3 and Idx at 4.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.SoParameterGroupIndexInfo.StructureObjectId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.SoParameterGroupIndexInfo.ParameterId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.SoParameterGroupIndexInfo.GroupGuId));
            metaType.Add(index, nameof(Models.StructureObjectsModels.SoParameterGroupIndexInfo.Idx));
        }
    }
}
