/*
 * Repository for measurement result limit records: it gives the binary file name and maps
 * twenty-one members to protobuf-net fields, one number per Add call in order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementResultLimitInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementResultLimitInfo>
    {
        protected override string Filename => "MeasurementResultLimitInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            // Numbering starts at 1 because protobuf field numbers must be positive. Because the
            // numbers come from position rather than being written out, inserting a line anywhere
            // renumbers every member below it.
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.ValueInfoIds));
            // Field 4 is ParameterValueTypeId, and UnitId follows at 5.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.ParameterValueTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.UnitId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.RegionInfoList));
            // The flag-like members run from AllowCustumValues at 7 through IsLocked at 15, with
            // IsObsolete at 9, IsGlobal at 10 and the four Visible/Editable members at 11 to 14.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.AllowCustumValues));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.AllowCustomDropDownValues));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.IsGlobal));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.VisibleInSettings));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.EditableInSettings));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.VisibleInMeasurements));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.EditableInMeasurements));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.IsLocked));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.PcProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.Caption));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.InstrumentSupportInfoList));
            // UnitPrefixId closes the list at 21, far from UnitId at 5. The optional and profile
            // parameter layouts match this order, except that their field 4 is ValueDataTypeId.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementResultLimitInfo.UnitPrefixId));
        }
    }
}
