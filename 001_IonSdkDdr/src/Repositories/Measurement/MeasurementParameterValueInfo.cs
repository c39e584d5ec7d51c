/*
 * Repository for measurement parameter value records: it supplies the binary file name and an
 * eleven-member protobuf-net layout numbered in call order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementParameterValueInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementParameterValueInfo>
    {
        protected override string Filename => "MeasurementParameterValueInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.Name));
            // ChildId and ChildTypeId are fields 3 and 4, placed before the flags IsDefaultValue
            // (5) and IsObsolete (6).
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.ChildTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.RegionInfos));
            // ParentId comes late, at field 8, after RegionInfos at 7. The numbers follow line
            // order, not any grouping of the id members.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.ParentId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.Caption));
            // This is the last member, at field 11. The same eleven-member order is used by the
            // result, result limit, optional, profile and structure value repositories.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementParameterValueInfo.InstrumentSupportInfoList));
        }
    }
}
