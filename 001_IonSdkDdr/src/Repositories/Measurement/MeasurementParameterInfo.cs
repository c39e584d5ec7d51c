/*
 * Repository for measurement parameter records: it names their binary file and maps seventeen
 * members to protobuf-net fields, numbered from 1 in the order of the Add calls.
 */
using Ion.Sdk.Ddr.Models.MeasurementModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Measurement
{
    public class MeasurementParameterInfo : GeneralLogicRepository<Models.MeasurementModels.MeasurementParameterInfo>
    {
        protected override string Filename => "MeasurementParameterInfoBinary.bin";

        /// <summary>
        /// index is local, so numbering restarts at 1 each time this method runs and the layout
        /// comes out the same every time it is filled.
        /// </summary>
        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.Id));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.Name));
            // InstrumentProperties is field 3 and FormulaInfoIds is 4, so the property groups come
            // early in this layout.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.InstrumentProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.FormulaInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.IsGlobal));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.IsLocked));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.ParameterInfoPointerId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.ParameterProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.PcProperties));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.RegionInfoList));
            // UnitId is field 11, but UnitPrefixId is the very last member at 17, so the two unit
            // members are not adjacent in the stored layout.
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.UnitId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.ValueDataTypeId));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.ValueInfoIds));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.KeyStringName));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.Caption));
            metaType.Add(index++, nameof(Models.MeasurementModels.MeasurementParameterInfo.InstrumentSupportInfoList));
            // The closing call uses index as it is: after sixteen bumps it holds 17.
            metaType.Add(index, nameof(Models.MeasurementModels.MeasurementParameterInfo.UnitPrefixId));
        }
    }
}
