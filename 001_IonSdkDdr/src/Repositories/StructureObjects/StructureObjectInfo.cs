/*
 * Repository for structure object records: it names their binary file and lays out nine members
 * for protobuf-net, each numbered by its place in the list.
 */
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.StructureObjects
{
    public class StructureObjectInfo : GeneralLogicRepository<Models.StructureObjectsModels.StructureObjectInfo>
    {
        protected override string Filename => "StructureObjectInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.Id));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.Name));
            // Both ParentIds (3) and ParentInfoList (7) are registered, as separate fields with
            // their own numbers.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.ParentIds));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.ParameterIds));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.SubParameterInfoIds));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.ObjectNamingParameterInfoId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.ParentInfoList));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureObjectInfo.AreaGroupsIds));
            // IsObsolete is last here, at 9, rather than near the front as in some other layouts.
            // Each layout's numbers only have to stay stable within its own file.
            metaType.Add(index, nameof(Models.StructureObjectsModels.StructureObjectInfo.IsObsolete));
        }
    }
}
