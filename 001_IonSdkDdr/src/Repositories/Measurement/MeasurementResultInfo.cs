/*
 * Repository for measurement result records: it names their binary file and registers fourteen
 * members with protobuf-net, numbering the fields by the order of the calls.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementResultInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementResultInfo>
    {
        protected override string Filename => "MeasurementResultInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.ValueInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.ValueDataTypeId));
            // Here the unit members sit together: UnitId at 5, UnitPrefixId at 6 and
            // DisplayUnitAndPrefix at 7, whereas the parameter layouts put UnitPrefixId at the
            // end.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.UnitId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.UnitPrefixId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.DisplayUnitAndPrefix));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.RegionInfoList));
            // InstrumentProperties and PcProperties are fields 9 and 10, while ParameterProperties
            // is kept apart, last of all at 14.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.PcProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.Caption));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultInfo.InstrumentSupportInfoList));
            // index reaches 14 here after thirteen increments. New members go below so that
            // numbers 1 to 14 keep matching stored data.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementResultInfo.ParameterProperties));
        }
    }
}
