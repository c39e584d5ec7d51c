/*
 * Repository for fuse records: it names their binary file and registers the model's members with
 * protobuf-net, numbering the fields by position.
 */
using Ion.Sdk.Ddr.Models.FuseModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Fuse
{
    public class FuseInfo : GeneralLogicRepository<Models.FuseModels.FuseInfo>
    {
        protected override string Filename => "FuseInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.Id));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.Name));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.FuseTypeId));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.DisconnectionTime));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.RatedCurrent));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.Value));
            metaType.Add(index++, nameof(Models.FuseModels.FuseInfo.RegionInfoList));
            // index is already 8 here, so IsObsolete takes field 8. New members belong after this
            // line so that the existing numbers 1 to 8 stay put.
            metaType.Add(index, nameof(Models.FuseModels.FuseInfo.IsObsolete));
        }
    }
}
