/*
 * Repository for instrument variant records: it names their binary file and lays out five
 * serialized members for protobuf-net.
 */
using Ion.Sdk.Ddr.Models.InstrumentModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Instrument
{
    public class InstrumentVariantInfo : GeneralLogicRepository<Models.InstrumentModels.InstrumentVariantInfo>
    {
        protected override string Filename => "InstrumentVariantInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            // Members get field numbers 1 to 5 in this order. nameof keeps the registered name in
            // step with the property if the property is renamed, while the number stays fixed by
            // position.
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentVariantInfo.Id));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentVariantInfo.Name));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentVariantInfo.Code));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentVariantInfo.InRegions));
            metaType.Add(index, nameof(Models.InstrumentModels.InstrumentVariantInfo.IsObsolete));
        }
    }
}
