/*
 * Repository for measurement records, the widest of the measurement layouts: it names the binary
 * file and maps fourteen members to protobuf-net fields by call order.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementInfo>
    {
        protected override string Filename => "MeasurementInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Id and Name take fields 1 and 2, the same as in the other measurement layouts.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.ResultInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.SubResultInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.ParameterInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.GraphInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.RegionInfoList));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.IsObsolete));
            // Members from here on follow IsObsolete (field 8): FormulaInfoIds is 9,
            // SubParameterInfoIds is 10, and the two comparer lists are 11 and 12.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.FormulaInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.SubParameterInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.ResultLimitWithComparerInfoList));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.SubResultLimitWithComparerInfoList));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementInfo.AreaGroupsIds));
            // AreaGroupsIds is 13, and this list closes at 14. Any new member goes after it so
            // that fields 1 to 14 keep their meaning in existing files.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementInfo.InstrumentSupportInfoList));
        }
    }
}
