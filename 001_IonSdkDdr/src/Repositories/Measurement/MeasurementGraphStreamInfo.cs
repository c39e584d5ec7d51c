/*
 * Repository for measurement graph stream records: it names their binary file and registers seven
 * members with protobuf-net, numbered 1 to 7 in call order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementGraphStreamInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementGraphStreamInfo>
    {
        protected override string Filename => "MeasurementGraphStreamInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.Name));
            // AxisInfoIds takes field 3 and IsObsolete 4. In this layout the obsolete flag comes
            // earlier than in the axis layout, where it is 5, so the numbering of one repository
            // cannot be copied to another without checking each member.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.AxisInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.Caption));
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementGraphStreamInfo.InstrumentSupportInfoList));
        }
    }
}
