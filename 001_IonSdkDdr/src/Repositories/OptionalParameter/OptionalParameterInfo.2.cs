/*
 * Repository for optional parameter records: it names their binary file and lays out twenty-one
 * members for protobuf-net, with each field number taken from the member's position in the list.
 */
using Ion.Sdk.Ddr.Models.OptionalParameterModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.OptionalParameter
{
    public class OptionalParameterInfo : GeneralLogicRepository<Models.OptionalParameterModels.OptionalParameterInfo>
    {
        protected override string Filename => "OptionalParameterInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            // index is reset to 1 on every call, so filling the meta type again gives the same
            // numbers rather than continuing from 22.
            var index = 1;

            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.Id));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.Name));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.ValueInfoIds));
            // ValueDataTypeId is field 4 and UnitId is 5, right after the ValueInfoIds list at 3.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.UnitId));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.RegionInfoList));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.AllowCustumValues));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.AllowCustomDropDownValues));
            // IsObsolete is 9 and IsGlobal is 10. The settings and measurements visibility and
            // edit members follow as 11 to 14, then IsLocked at 15.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.IsGlobal));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.VisibleInSettings));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.EditableInSettings));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.VisibleInMeasurements));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.EditableInMeasurements));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.IsLocked));
            // InstrumentProperties and PcProperties take 16 and 17, followed by KeyStringName at
            // 18, Caption at 19 and InstrumentSupportInfoList at 20.
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.PcProperties));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.Caption));
            metaType.Add(index++, nameof(Models.OptionalParameterModels.OptionalParameterInfo.InstrumentSupportInfoList));
            // The final member is field 21. It is written without ++ because the counter is not
            // read again.
            metaType.Add(index, nameof(Models.OptionalParameterModels.OptionalParameterInfo.UnitPrefixId));
        }
    }
}
