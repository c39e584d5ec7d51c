/*
 * Repository for optional parameter value records: it supplies their binary file name and an
 * eleven-member protobuf-net layout numbered by call order.
 */
using Ion.Sdk.Ddr.Models.OptionalParameterModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.OptionalParameter
{
    public class OptionalParameterValueInfo : GeneralLogicRepository<Models.OptionalParameterModels.OptionalParameterValueInfo>
    {
        protected override string Filename => "OptionalParameterValueInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.Id));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.Name));
            // ChildId is field 3 and ChildTypeId is 4. These two are registered ahead of ParentId,
            // which comes at 8.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.ChildTypeId));
            // IsDefaultValue (5) and IsObsolete (6) sit between the child ids and RegionInfos (7).
            // Moving either line would change numbers that stored files already use.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.RegionInfos));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.ParentId));
            // KeyStringName and Caption are 9 and 10.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.Caption));
            // The list closes at field 11 with InstrumentSupportInfoList.
            metaType.Add(index, nameof(Models.OptionalParameterModels.OptionalParameterValueInfo.InstrumentSupportInfoList));
        }
    }
}
