/*
 * Repository for measurement graph records: it gives the binary file name and numbers the graph
 * model's members for protobuf-net, one field per Add call in order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementGraphInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementGraphInfo>
    {
        protected override string Filename => "MeasurementGraphInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.StreamInfoIds));
            // IsObsolete sits at field 5, between the id lists and the text members. KeyStringName
            // then takes 6 and Caption 7, so moving this line would renumber both.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementGraphInfo.Caption));
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementGraphInfo.InstrumentSupportInfoList));
        }
    }
}
