/*
 * Repository for fuse type records: it supplies the binary file name plus a protobuf-net field
 * layout built by numbering the members in order.
 */
using Ion.Sdk.Ddr.Models.FuseModels;
using ProtoBuf.Meta;


namespace Ion.Sdk.Ddr.Repositories.Fuse
{
    public class FuseTypeInfo : GeneralLogicRepository<Models.FuseModels.FuseTypeInfo>
    {
        protected override string Filename => "FuseTypeInfoBinary.bin";

        protected override void FillMetaType(MetaType metaType)
        {
            var index = 1;

            metaType.Add(index++, nameof(Models.FuseModels.FuseTypeInfo.Id));
            metaType.Add(index++, nameof(Models.FuseModels.FuseTypeInfo.Name));
            metaType.Add(index++, nameof(Models.FuseModels.FuseTypeInfo.ValueTypeId));
            metaType.Add(index++, nameof(Models.FuseModels.FuseTypeInfo.MaskValue));
            metaType.Add(index++, nameof(Models.FuseModels.FuseTypeInfo.Unit));
            // Six members in all: Id = 1, Name = 2, ValueTypeId = 3, MaskValue = 4, Unit = 5,
            // IsObsolete = 6.
            metaType.Add(index, nameof(Models.FuseModels.FuseTypeInfo.IsObsolete));
        }
    }
}
