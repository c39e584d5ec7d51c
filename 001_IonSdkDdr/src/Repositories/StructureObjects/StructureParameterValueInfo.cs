/*
 * Repository for structure parameter value records: it supplies the binary file name and an
 * eleven-member protobuf-net layout numbered in call order.
 */
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.StructureObjects
{
    public class StructureParameterValueInfo : GeneralLogicRepository<Models.StructureObjectsModels.StructureParameterValueInfo>
    {
        protected override string Filename => "StructureParameterValueInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.Id));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.Name));
            // ChildId (3) and ChildTypeId (4) come before the flags IsDefaultValue (5) and
            // IsObsolete (6).
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.ChildTypeId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.RegionInfos));
            // ParentId is field 8, after RegionInfos at 7. KeyStringName and Caption take 9 and
            // 10.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.ParentId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.Caption));
            // This is the last member, at 11. Adding a member below this line leaves fields 1 to
            // 11 unchanged for data already written.
            metaType.Add(index, nameof(Models.StructureObjectsModels.StructureParameterValueInfo.InstrumentSupportInfoList));
        }
    }
}
