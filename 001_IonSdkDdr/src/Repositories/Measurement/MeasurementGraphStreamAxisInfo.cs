/*
 * Repository for the axis records of measurement graph streams: it supplies the binary file name
 * and a protobuf-net layout of ten members numbered by call order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementGraphStreamAxisInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementGraphStreamAxisInfo>
    {
        protected override string Filename => "MeasurementGraphStreamAxisInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.AssociatedObjectTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.Caption));
            // StreamId and AssociatedObjectId come after Caption, at 8 and 9, rather than beside
            // the other id members. The numbers are what the stored bytes carry, so this order
            // must be kept.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.StreamId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.AssociatedObjectId));
            // The final member gets 10 because index was bumped nine times before this call.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo.InstrumentSupportInfoList));
        }
    }
}
