/*
 * Repository for instrument records: it gives the binary file name and the protobuf-net field
 * numbers of the instrument model.
 */
using Ion.Sdk.Ddr.Models.InstrumentModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Instrument
{
    public class InstrumentInfo : GeneralLogicRepository<Models.InstrumentModels.InstrumentInfo>
    {
        protected override string Filename => "InstrumentInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            // The counter starts at 1 because protobuf field numbers must be positive. Each Add
            // takes the current value and then bumps it, ending with IsObsolete at 6.
            var index = 1;

            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentInfo.Id));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentInfo.Name));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentInfo.Code));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentInfo.InRegions));
            metaType.Add(index++, nameof(Models.InstrumentModels.InstrumentInfo.VariantIds));
            metaType.Add(index, nameof(Models.InstrumentModels.InstrumentInfo.IsObsolete));
        }
    }
}
