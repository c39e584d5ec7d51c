/*
 * Repository for area group records: it names the binary file they live in and maps each model
 * property to a protobuf-net field number.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Common
{
    public class AreaGroupInfo : GeneralLogicRepository<Models.CommonModels.AreaGroupInfo>
    {
        protected override string Filename => "AreaGroupInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Numbers follow call order starting at 1, so Id is 1 and Caption is 5. Inserting a
            // line shifts every later number, and stored data would no longer match its members.
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.Id));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.Name));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.RegionInfoList));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.Caption));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.Description));
            metaType.Add(index++, nameof(Models.CommonModels.AreaGroupInfo.IsObsolete));
            metaType.Add(index, nameof(Models.CommonModels.AreaGroupInfo.InstrumentSupportInfoList));
        }
    }
}
