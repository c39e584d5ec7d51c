/*
 * Repository for inspection data type records: it names the binary file and registers three
 * members, numbered 1 to 3, with protobuf-net.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementInspectionDataTypeInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementInspectionDataTypeInfo>
    {
        protected override string Filename => "MeasurementInspectionDataTypeInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionDataTypeInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionDataTypeInfo.Name));
            // PredefinedValueInfoIds is field 3. index is not bumped because nothing follows it.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementInspectionDataTypeInfo.PredefinedValueInfoIds));
        }
    }
}
