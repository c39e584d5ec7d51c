using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    /// <summary>
    /// Binary store for result limit values, using the shared eleven-field value layout.
    /// </summary>
    public class MeasurementResultLimitValueInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementResultLimitValueInfo>
    {
        protected override string Filename => "MeasurementResultLimitValueInfoBinary.bin";

        /// <summary>
        /// Id 1, ChildId 3, ChildTypeId 4, IsDefaultValue 5, IsObsolete 6, RegionInfos 7, ParentId
        /// 8, KeyStringName 9, Caption 10, InstrumentSupportInfoList 11. Reordering corrupts how
        /// saved data is read.
        /// </summary>
        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.ChildTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.RegionInfos));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.ParentId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.Caption));
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementResultLimitValueInfo.InstrumentSupportInfoList));
        }
    }
}
