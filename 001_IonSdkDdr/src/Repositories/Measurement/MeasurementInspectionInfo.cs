/*
 * Repository for measurement inspection records: it names their binary file and lays out ten
 * members for protobuf-net, each numbered by its place in the list.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementInspectionInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementInspectionInfo>
    {
        protected override string Filename => "MeasurementInspectionInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.Name));
            // ParentInspectionInfoId is field 3, and the two type ids follow as 4 and 5, ahead of
            // RegionInfoList at 6.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.ParentInspectionInfoId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.MeasurementInspectionTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.DataTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.RegionInfoList));
            // IsVisible (7) comes before IsObsolete (8). Swapping these two lines would swap their
            // field numbers and read each stored flag into the other property.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.IsVisible));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionInfo.AreaGroupsIds));
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementInspectionInfo.InstrumentSupportInfoList));
        }
    }
}
