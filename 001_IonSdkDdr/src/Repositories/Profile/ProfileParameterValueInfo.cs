/*
 * Repository for profile parameter value records: it gives the binary file name and an
 * eleven-member protobuf-net layout, with the numbers taken from call order.
 */
using Ion.Sdk.Ddr.Models.ProfileModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Profile
{
    public class ProfileParameterValueInfo : GeneralLogicRepository<Models.ProfileModels.ProfileParameterValueInfo>
    {
        protected override string Filename => "ProfileParameterValueInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.Id));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.Name));
            // ChildId (3) and ChildTypeId (4) precede the two flags at 5 and 6.
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.ChildTypeId));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.RegionInfos));
            // ParentId is field 8, after RegionInfos at 7, and the text members KeyStringName and
            // Caption follow at 9 and 10.
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.ParentId));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterValueInfo.Caption));
            // This member is last, at 11. Appending below it keeps the existing numbers valid.
            metaType.Add(index, nameof(Models.ProfileModels.ProfileParameterValueInfo.InstrumentSupportInfoList));
        }
    }
}
