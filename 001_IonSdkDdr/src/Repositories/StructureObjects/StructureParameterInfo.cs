/*
 * Repository for structure parameter records: it gives the binary file name and maps eighteen
 * members to protobuf-net fields, numbered by the order of the Add calls.
 */
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.StructureObjects
{
    public class StructureParameterInfo : GeneralLogicRepository<Models.StructureObjectsModels.StructureParameterInfo>
    {
        protected override string Filename => "StructureParameterInfoBinary.bin";

        /// <summary>
        /// Numbering restarts at 1 on each call because index is local.
        /// </summary>
        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Fields 1 to 17 follow the same member order as the measurement parameter layout.
            // This layout adds GenericGroupInfoId as 18.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.Id));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.Name));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.FormulaInfoIds));
            // IsGlobal at 5, IsLocked at 6 and ParameterInfoPointerId at 7 come before the
            // property groups at 8 and 9.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.IsGlobal));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.IsLocked));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.ParameterInfoPointerId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.ParameterProperties));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.PcProperties));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.RegionInfoList));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.UnitId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.ValueInfoIds));
            // KeyStringName (14) and Caption (15) sit after the id lists, so text and id members
            // are interleaved by number rather than grouped.
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.Caption));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.InstrumentSupportInfoList));
            metaType.Add(index++, nameof(Models.StructureObjectsModels.StructureParameterInfo.UnitPrefixId));
            // GenericGroupInfoId is field 18. index is not incremented because no member follows.
            metaType.Add(index, nameof(Models.StructureObjectsModels.StructureParameterInfo.GenericGroupInfoId));
        }
    }
}
