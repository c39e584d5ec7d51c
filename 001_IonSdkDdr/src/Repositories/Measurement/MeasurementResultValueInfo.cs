using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    /// <summary>
    /// Binary store for measurement result values, using the shared eleven-field value layout.
    /// </summary>
    public class MeasurementResultValueInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementResultValueInfo>
    {
        protected override string Filename => "MeasurementResultValueInfoBinary.bin";

        /// <summary>
        /// Numbers run from 1 by call order, so ParentId is 8 and InstrumentSupportInfoList is 11.
        /// New fields go after the last one, with that line changed to index++.
        /// </summary>
        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.Name));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.ChildId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.ChildTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.IsDefaultValue));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.IsObsolete));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.RegionInfos));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.ParentId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementResultValueInfo.Caption));
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementResultValueInfo.InstrumentSupportInfoList));
        }
    }
}
