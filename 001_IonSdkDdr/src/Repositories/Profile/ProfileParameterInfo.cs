/*
 * Repository for profile parameter records: it names the binary file and registers twenty-one
 * members with protobuf-net, numbered from 1 in the order the Add calls appear.
 */
using Ion.Sdk.Ddr.Models.ProfileModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Profile
{
    public class ProfileParameterInfo : GeneralLogicRepository<Models.ProfileModels.ProfileParameterInfo>
    {
        protected override string Filename => "ProfileParameterInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            // The counter is local, so numbering restarts at 1 each time the method runs and the
            // layout stays identical across calls.
            var index = 1;

            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.Id));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.Name));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.ValueInfoIds));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.UnitId));
            // RegionInfoList is field 6, right after UnitId at 5 and ahead of the allow-custom
            // members at 7 and 8.
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.RegionInfoList));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.AllowCustumValues));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.AllowCustomDropDownValues));
            // From IsObsolete (9) to IsLocked (15) the members must keep this exact order.
            // Swapping two of them would swap what stored data is read into.
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.IsGlobal));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.VisibleInSettings));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.EditableInSettings));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.VisibleInMeasurements));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.EditableInMeasurements));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.IsLocked));
            // InstrumentProperties is 16 and PcProperties is 17.
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.PcProperties));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.Caption));
            metaType.Add(index++, nameof(Models.ProfileModels.ProfileParameterInfo.InstrumentSupportInfoList));
            // UnitPrefixId is field 21, the last. The index was bumped twenty times before this
            // call.
            metaType.Add(index, nameof(Models.ProfileModels.ProfileParameterInfo.UnitPrefixId));
        }
    }
}
