/*
 * Repository for the predefined value records of inspection data types: it gives the binary file
 * name and a three-member protobuf-net layout.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementInspectionDataTypePredefinedValueInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>
    {
        protected override string Filename => "MeasurementInspectionDataTypePredefinedValueInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo.Name));
            // EnumValue is field 3, the last. Appending a member after it keeps fields 1 to 3
            // unchanged for existing data.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo.EnumValue));
        }
    }
}
